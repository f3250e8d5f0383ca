/*
 * Wraps a workflow group node and, when constructed, turns its toPublishState and saveState
 * properties into State objects. If the node lacks one of these properties, the matching State
 * stays null. A value that is not an integer becomes State 0, because ToInt returns 0 for it.
 */
namespace ExtendedWorkFlow
{
    public class Group : umbraco.NodeFactory.Node
    {
        public Group(int GroupId) : base(GroupId)
        {
            if(Properties["toPublishState"] != null)
                _ToPublishState = new State(Functions.ToInt(Properties["toPublishState"].Value));
            if (Properties["saveState"] != null)
                _SaveState = new State(Functions.ToInt(Properties["saveState"].Value));
        }
        
        #region Private Members
        private State _SaveState;
        private State _ToPublishState;
        #endregion

        #region Public Properties
        public State ToPublishState
        {
            get { return _ToPublishState; }
        }
        public State SaveState
        {
            get { return _SaveState; }
        }
        #endregion
    }
}
