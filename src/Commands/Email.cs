using umbraco.cms.businesslogic.web;

namespace ExtendedWorkFlow.Commands
{
    public class Email : IWorkFlowCommand, IExtendedWorkFlowCommand
    {
        /// <summary>
        /// Only logs the command name; the false result is returned no matter the input.
        /// </summary>
        public bool RunCommand(string Parameters, Document Document, umbraco.NodeFactory.Node WorkFlowCommand)
        {
            System.Diagnostics.Debug.WriteLine("WorkFlow Command: Email");
            return false;
        }
        /// <summary>
        /// Lets a command node load it: runs the command above on the workflow's document.
        /// </summary>
        public bool RunCommand(string Parameters, umbraco.NodeFactory.Node Command, WorkFlow ExtendedWorkFlow)
        {
            return RunCommand(Parameters, ExtendedWorkFlow.Document, Command);
        }
    }
}
