/*
 * Publishes the workflow's document as the current back-office user, and includes its children
 * when the parameters contain deep=1. The publish call's result is returned, and any exception is
 * written to debug output and turned into false.
 */
namespace ExtendedWorkFlow.Commands
{
    using System;

    public class Publish : IExtendedWorkFlowCommand
    {        
        #region IExtendedWorkFlowCommand Members

        public bool RunCommand(string Parameters, umbraco.NodeFactory.Node Command, WorkFlow ExtendedWorkFlow)
        {
            try
            {
                ParameterCollection _ParamCollection = Functions.GetParameters(Parameters);
                if (_ParamCollection["deep"].Value == "1")
                    return ExtendedWorkFlow.Document.PublishWithChildrenWithResult(umbraco.BusinessLogic.User.GetCurrent());;
                return ExtendedWorkFlow.Document.PublishWithResult(umbraco.BusinessLogic.User.GetCurrent());
            }
            catch(Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.ToString());
            }
            return false;
        }
        #endregion
    }
}
