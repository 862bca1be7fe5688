// Stand-in for Xam.Plugins.Messaging (not served here): the phone's mail client and dialer.
// They print and keep what would be sent or dialled; whether mail can be sent is settable.
using System;
using System.Collections.Generic;
using Plugin.Messaging.Abstractions;

namespace Plugin.Messaging.Abstractions
{
    public class EmailMessage
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public List<string> Attachments { get; } = new List<string>();
    }
}

namespace Plugin.Messaging
{
    public class EmailMessageBuilder
    {
        readonly EmailMessage email = new EmailMessage();

        public EmailMessageBuilder To(string to) { email.To = to; return this; }
        public EmailMessageBuilder Subject(string subject) { email.Subject = subject; return this; }
        public EmailMessageBuilder Body(string body) { email.Message = body; return this; }
        /// <summary>
        /// The content type is ignored and only the file path is kept, whereas the plugin stores
        /// each attachment together with its content type.
        /// </summary>
        public EmailMessageBuilder WithAttachment(string filePath, string contentType) { email.Attachments.Add(filePath); return this; }
        public EmailMessage Build() => email;
    }

    public class EmailMessenger
    {
        public bool CanSendEmail { get; set; } = true;
        public List<EmailMessage> Sent { get; } = new List<EmailMessage>();

        public void SendEmail(string to, string subject, string message) =>
            SendEmail(new EmailMessage { To = to, Subject = subject, Message = message });

        public void SendEmail(EmailMessage email)
        {
            if (!CanSendEmail)
                return;
            Sent.Add(email);
            Console.WriteLine("(mail) to " + email.To + " | subject: " + email.Subject +
                (email.Attachments.Count > 0 ? " | attached: " + string.Join(", ", email.Attachments) : ""));
            if (!string.IsNullOrEmpty(email.Message))
                Console.WriteLine(email.Message);
        }
    }

    public class PhoneDialer
    {
        public List<string> Dialled { get; } = new List<string>();

        public void MakePhoneCall(string number, string name = null)
        {
            Dialled.Add(number);
            Console.WriteLine("(dialer) calling " + number);
        }
    }

    public class Messaging
    {
        public EmailMessenger EmailMessenger { get; } = new EmailMessenger();
        public PhoneDialer PhoneDialer { get; } = new PhoneDialer();
    }

    public static class CrossMessaging
    {
        public static Messaging Current { get; } = new Messaging();
    }
}
