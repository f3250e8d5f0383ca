using System;
using System.Linq;
using umbraco.BusinessLogic.Actions;
using umbraco.cms.businesslogic.web;
using umbraco.NodeFactory;
using System.Reflection;
using umbraco.BusinessLogic;
using System.Diagnostics;

namespace ExtendedWorkFlow
{
    /// <summary>
    /// Starts a workflow item for each group under "/WorkFlow" whose documentTypes list names the
    /// page's root document type.
    /// </summary>
    public class WorkFlowActionWatcher : umbraco.BusinessLogic.Actions.IActionHandler
    {
        string umbraco.BusinessLogic.Actions.IActionHandler.HandlerName()
        {
            return "WorkFlowHelper.ActionWatcher";
        }

        umbraco.interfaces.IAction[] umbraco.BusinessLogic.Actions.IActionHandler.ReturnActions()
        {
            // Only run on publish action
            return new umbraco.interfaces.IAction[] { umbraco.BusinessLogic.Actions.ActionToPublish.Instance };
        }

        bool umbraco.BusinessLogic.Actions.IActionHandler.Execute(Document Document, umbraco.interfaces.IAction Action)
        {
            // Is there a WorkFlow
            Node WorkFlowGroups = Functions.GetNodeFromPath("/WorkFlow");
            
            // An Id of 0 is taken as no node at that path; the alias check skips a "/WorkFlow"
            // node that is not a Groups container.
            if (WorkFlowGroups.Id != 0 && WorkFlowGroups.NodeTypeAlias == "Groups")
            {
                // Ok there is a WorkFlow, get the child groups and the root document type for this document
                DocumentType RootDocumentType = this.GetDocumentRootDocumentType(Document);

                // Walking the description tree of all groups may sound inefficient but remember
                // most cases will just have 2- 3 groups
                foreach (Node WorkFlowGroup in WorkFlowGroups.Children)
                {
                    // The Id must be one entry of the comma-separated Id list; a group without the
                    // property is skipped.
                    if (WorkFlowGroup.GetProperty("documentTypes") != null)
                        if (WorkFlowGroup.GetProperty("documentTypes").Value.Split(',').Contains(RootDocumentType.Id.ToString()))
                        {
                            // we have a winner create a new workflow item
                            WorkFlow.MakeNew(Document, WorkFlowGroup);
                        }
                }
            }
            // Always true, so a group with no match never stops the publish action.
            return true;
        }

        private DocumentType GetDocumentRootDocumentType(Document Document)
        {
            // get the node type
            DocumentType Result = new DocumentType(Document.ContentType.Id);

            // Walks up the master chain until a type has no master (0); only such root types are
            // offered in the admin picker, so matching must use the root.
            while (Result.MasterContentType != 0)
                Result = new DocumentType(Result.MasterContentType);

            return Result;
        }
    }
}
