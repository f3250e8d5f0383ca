using System.Linq;

namespace ExtendedWorkFlow.Commands
{
    /// <summary>
    /// Runs a workflow action's command for a workflow, given the action node and its parameter
    /// string; the bool reports the outcome.
    /// </summary>
    public interface IExtendedWorkFlowCommand
    {
        /// <summary>
        /// The interface that is used to run the action based on the action parameters 
        /// passed in and typeOf method.
        /// </summary>
        /// <param name="Parameters">The parameters of the given action</param>
        /// <param name="Command">The type of action i.e. EMail</param>
        /// <returns>output from method i.e. result of execution</returns>
        bool RunCommand(string Parameters, umbraco.NodeFactory.Node Command, WorkFlow ExtendedWorkFlow);
    }
}
