// Stand-in for Plugin.Messaging: no dialer or mail app here; a call or a mail prints what the phone would open.
using System;

namespace Plugin.Messaging
{
	public class EmailMessage
	{
		public string To { get; set; }
		public string Subject { get; set; }
		public string Body { get; set; }
	}

	public class EmailMessageBuilder
	{
		readonly EmailMessage message = new EmailMessage();

		public EmailMessageBuilder To(string to) { message.To = to; return this; }
		public EmailMessageBuilder Subject(string subject) { message.Subject = subject; return this; }
		public EmailMessageBuilder Body(string body) { message.Body = body; return this; }
		public EmailMessage Build() => message;
	}

	public class EmailMessenger
	{
		public void SendEmail(EmailMessage email) =>
			Console.WriteLine("opened mailto:" + email.To + " subject: " + email.Subject + Environment.NewLine + email.Body);
	}

	public class PhoneDialer
	{
		/// <summary>
		/// This is always true here; the plugin's value depends on whether the phone can place
		/// calls.
		/// </summary>
		public bool CanMakePhoneCall => true;
		public void MakePhoneCall(string number) => Console.WriteLine("opened tel:" + number);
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
