// Stand-in for the host's message manager: records each message the component sends (id, priority,
// arguments) so that the host's window - here the example's console or a test - can read them.
namespace torneTec.FlexRayMM.MessageManager
{
	using System;
	using System.Collections.Generic;

	using torneTec.FlexRayMM.MessageManager.Interfaces;

	public class Message
	{
		public MessageIDList Id { get; set; }

		public MessagePriority Priority { get; set; }

		public object Sender { get; set; }

		public object[] Arguments { get; set; }

		public override string ToString()
		{
			return this.Priority + " " + this.Id + ": " + string.Join(", ", this.Arguments ?? new object[0]);
		}
	}

	public class MessageSaver : IMessageManagerMessageSaver
	{
		public MessageSaver()
		{
			this.Messages = new List<Message>();
		}

		/// <summary>
		/// Called with each message as it is sent.
		/// </summary>
		public event Action<Message> MessageSent;

		public List<Message> Messages { get; private set; }

		public void SendMessage(MessageIDList messageId, MessagePriority priority, object sender, params object[] args)
		{
			var message = new Message { Id = messageId, Priority = priority, Sender = sender, Arguments = args };
			this.Messages.Add(message);
			if (this.MessageSent != null)
			{
				this.MessageSent(message);
			}
		}
	}
}
