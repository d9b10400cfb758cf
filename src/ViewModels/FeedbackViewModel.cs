/*
 * Posts the message and the data, each followed by a newline, to the FeedbackUrl app setting in
 * one request, then closes the dialog.
 */
using System.Configuration;
using System.Net;
using Caliburn.Micro;

namespace Pithos.ViewModels
{
    public class FeedbackViewModel : Screen
    {
        public string Message { get; set; }

        public string Data { get; set; }

        public void Send()
        {
            using (var client = new WebClient())
                client.UploadString(ConfigurationManager.AppSettings["FeedbackUrl"], Message + "\n" + Data + "\n");
            TryClose();
        }
    }
}
