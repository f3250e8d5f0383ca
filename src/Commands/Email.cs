using umbraco.cms.businesslogic.web;

namespace ExtendedWorkFlow.Commands
{
    public class Email : IWorkFlowCommand
    {
        /// <summary>
        /// Only logs the command name; the false result is returned no matter the input.
        /// </summary>
        public bool RunCommand(string Parameters, Document Document, umbraco.NodeFactory.Node WorkFlowCommand)
        {
            System.Diagnostics.Debug.WriteLine("WorkFlow Command: Email");
            return false;
        }
    }
}
