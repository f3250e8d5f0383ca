/*
 * Declares the single entry point a workflow command implements to act on a document.
 */
using umbraco.cms.businesslogic.web;

namespace ExtendedWorkFlow.Commands
{
    public interface IWorkFlowCommand
    {
        bool RunCommand(string Parameters, umbraco.cms.businesslogic.web.Document Document, umbraco.NodeFactory.Node WorkFlowCommand);
    }
}
