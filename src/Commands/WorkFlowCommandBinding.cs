/*
 * Pairs a loaded command implementation with its command node and the workflow it acts on, so a
 * workflow can build every binding first and run them afterwards. DoAction reads the node's
 * parameters property and passes it, with the node and the workflow, to RunCommand. Debug messages
 * are written before and after the call.
 */
namespace ExtendedWorkFlow.Commands
{
    public class WorkFlowCommandBinding
    {

        #region Constructors
        public WorkFlowCommandBinding(IExtendedWorkFlowCommand CommandInstance, umbraco.NodeFactory.Node Command, WorkFlow WorkFlow)
        {
            _CommandInstance = CommandInstance;
            _Command = Command;
            _WorkFlow = WorkFlow;
        }
        #endregion

        #region Methods
        public bool DoAction()
        {
            // If any of the three parts is null, false is returned and nothing runs. A node
            // without a parameters property runs with an empty parameter string.
            if(_CommandInstance != null && _Command != null && _WorkFlow != null)
            {
                string _Params = _Command.Properties["parameters"] != null ? _Command.Properties["parameters"].Value : string.Empty;

                System.Diagnostics.Debug.WriteLine("Starting ExtendedWorkFlow command [" + Command.Name + "]");
                bool _ReturnValue = _CommandInstance.RunCommand(_Params, _Command, _WorkFlow);
                System.Diagnostics.Debug.WriteLine("Finished ExtendedWorkFlow command [" + Command.Name + "]");

                return _ReturnValue;
            }

            return false;
        }
        #endregion

        #region Private Members
        private IExtendedWorkFlowCommand _CommandInstance;
        private umbraco.NodeFactory.Node _Command;
        private WorkFlow _WorkFlow;
        #endregion

        #region Public Properties
        public IExtendedWorkFlowCommand CommandInstance
        {
            get { return _CommandInstance; }
        }
        public umbraco.NodeFactory.Node Command
        {
            get { return _Command; }
        }
        public WorkFlow WorkFlow
        {
            get { return _WorkFlow; }
        }
        #endregion
    }
}
