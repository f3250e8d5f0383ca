/*
 * Umbraco action handler that drives workflows from document actions: send to publish, publish and
 * update. Send to publish moves each of the document's workflows to its group's to-publish state.
 * If the document has no workflow yet, one is started in each group under /WorkFlow whose
 * documentTypes list includes the document's type or one of its master types. Update moves the
 * workflows to the group's save state, and publish completes them. Every branch reports success.
 */
using System;
using umbraco.BusinessLogic;
using umbraco.cms.businesslogic;
using umbraco.cms.businesslogic.web;
using umbraco.NodeFactory;
using umbraco.BusinessLogic.Actions;
using umbraco.interfaces;

namespace ExtendedWorkFlow.Watcher
{
    public class ExtendedWorkFlowActionWatcher : IActionHandler
    {
        #region Implementation of IActionHandler

        string IActionHandler.HandlerName()
        {
            return "ExtendedWorkFlowHelper.ActionWatcher";
        }

        IAction[] IActionHandler.ReturnActions()
        {
            return new IAction[] { ActionToPublish.Instance, ActionPublish.Instance, ActionUpdate.Instance };
        }

        bool IActionHandler.Execute(Document Document, IAction Action)
        {
            WorkFlow[] wfs;

            if (Action == ActionToPublish.Instance)
            {
                wfs = WorkFlow.GetWorkFlows(Document.Id);
                foreach (WorkFlow wf in wfs)
                {
                    if (wf.Group.ToPublishState != null)
                        wf.NextState(wf.Group.ToPublishState, false);
                }
                // wfs was fetched before any state change, so new workflows are created only when
                // the document had none at all.
                if (wfs.Length == 0)    // WorkFlow does not exist therefore needs to be created
                {
                    Node nWorkFlowGroups = Functions.GetNodeFromPath("/WorkFlow");
                    // Nothing is created unless the /WorkFlow node has a non-zero id and the alias
                    // WorkFlowGroups. Children with other aliases are skipped, and every matching
                    // group gets its own workflow.
                    if ((nWorkFlowGroups.Id != 0) && (nWorkFlowGroups.NodeTypeAlias == "WorkFlowGroups"))
                    {
                        foreach (Node nWorkFlowGroup in nWorkFlowGroups.Children)
                            if (nWorkFlowGroup.NodeTypeAlias == "WorkFlowGroup")
                                if (ContainsDocumentType(Document, nWorkFlowGroup))
                                {
                                    WorkFlow.MakeNew(Document, nWorkFlowGroup);
                                }
                    }
                }
                return true;
            }
            else if (Action == ActionUpdate.Instance)
            {
                wfs = WorkFlow.GetWorkFlows(Document.Id);
                foreach (WorkFlow wf in wfs)
                {
                    if (wf.Group.SaveState != null)
                        wf.NextState(wf.Group.SaveState, false);
                }
            }
            else if (Action == ActionPublish.Instance)
            {
                WorkFlow.CompleteWorkFlow(Document);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Walks up the master content type chain until an id is found in the group's
        /// comma-separated list, or until a type has master 0. For example, with "1050,1061" and a
        /// document type 1072 whose master is 1061, 1072 misses and then 1061 matches. Entries are
        /// compared as exact strings, so " 1061" with a space would not match.
        /// </summary>
        private bool ContainsDocumentType(Document Document, Node Group)
        {
            DocumentType docType = new DocumentType(Document.ContentType.Id);

            if (Group.GetProperty("documentTypes") != null)
            {
                string documentTypes = Group.GetProperty("documentTypes").Value;
                do
                {
                    if (Array.IndexOf(documentTypes.Split(','), docType.Id.ToString()) >= 0)
                        return true;
                    if (docType.MasterContentType == 0)
                        break;
                    docType = new DocumentType(docType.MasterContentType);
                } while (true);
            }
            return false;
        }
        #endregion
    }
}
