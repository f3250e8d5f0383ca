/*
 * Sends a plain-text notification email when a workflow command runs. RunCommand parses the
 * command's query-string style parameters and builds the message from the subject, from, to and
 * optional body values, plus the command and document names. It sends the message through an
 * SmtpClient configured by the application. Any exception, including a missing required parameter,
 * is written to debug output and reported as false.
 */
namespace ExtendedWorkFlow.Commands
{
    using System;
    using System.Linq;
    using System.Net.Mail;
    
    public class Notification : IExtendedWorkFlowCommand
    {
        
        #region IExtendedWorkFlowCommand Members

        public bool RunCommand(string Parameters, umbraco.NodeFactory.Node Command, WorkFlow WorkFlow)
        {
            try
            {
                ParameterCollection _ParamCollection = Functions.GetParameters(Parameters);
                
                using (MailMessage _MailMessage = new MailMessage())
                {
                    // Throws when any of the three is empty. The exception is caught below and
                    // turns into a false result.
                    if (_ParamCollection["subject"].Value == string.Empty || _ParamCollection["to"].Value == string.Empty || _ParamCollection["from"].Value == string.Empty)
                        throw new System.MissingFieldException("You must specify subject, to and from parameters");

                    _MailMessage.From = new MailAddress(_ParamCollection["from"].Value);
                    _MailMessage.Subject = _ParamCollection["subject"].Value;
                    _MailMessage.IsBodyHtml = false;

                    foreach (string _To in _ParamCollection["to"].Value.Split(";".ToArray()))
                        _MailMessage.To.Add(new MailAddress(_To));

                    string _MessageBody = "\r\nNotification that ExtendedWorkFlow has performed an action and the command was [" + Command.Name + "]\r\n\r\nDocument [" + WorkFlow.Document.Text + "]\r\n\r\nIf you need to check if all actions and/or commands ran successfully please login to the Umbraco administration\r\nand check the documents 'audit trail'.";
                    // A non-empty body parameter is appended below the fixed text, after a blank
                    // line.
                    if (_ParamCollection["body"].Value != string.Empty)
                        _MessageBody += "\r\n\r\n" + _ParamCollection["body"].Value;
                    
                    _MailMessage.Body = _MessageBody;

                    //Currently uses the web.config to retrieve smtp information
                    using (SmtpClient smtpClient = new SmtpClient())
                        smtpClient.Send(_MailMessage);

                    // True is returned only after Send completes without throwing.
                    return true;
                }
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
