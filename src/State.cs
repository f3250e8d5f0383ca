using umbraco.NodeFactory;

namespace ExtendedWorkFlow
{
    /// <summary>
    /// Common class used to handle parts of a documents workflow
    /// </summary>
    public class State : umbraco.NodeFactory.Node
    {
        /// <summary>
        /// False unless the node has an isCompleted property.
        /// </summary>
        private bool _IsCompleted = false;

        #region Construct
        /// <summary>
        /// Returns a State object by its node id
        /// </summary>
        /// <param name="StateId">The node id of the State</param>
        public State(int StateId) : base(StateId)
        {
            if (Properties["isCompleted"] != null)
                _IsCompleted = ExtendedWorkFlow.Functions.ToBool(Properties["isCompleted"].Value);

        }
        #endregion
        #region Properties
        /// <summary>
        /// Determines if the the state has been completed in the workflow
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return _IsCompleted;
            }
        }
        /// <summary>
        /// Gives the same object typed as the base Node, for callers that need a plain Node.
        /// </summary>
        public Node Node
        {
            get
            {
                return this;
            }
        }
        #endregion
    }
}
