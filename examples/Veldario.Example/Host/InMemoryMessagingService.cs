using System.Collections.Generic;
using System.Threading.Tasks;
using Veldario.SoltaVel.Modules.Api.Messaging;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's messaging service: every task handed in is marked sent and kept, in order.
    /// </summary>
    public class InMemoryMessagingService : IMessagingService
    {
        private readonly List<SendMessageTask> sent = new List<SendMessageTask>();

        public IEnumerable<SendMessageTask> Sent
        {
            get { lock (sent) return sent.ToArray(); }
        }

        public Task SendAsync(SendMessageTask[] tasks)
        {
            lock (sent)
                foreach (var task in tasks)
                {
                    task.SendResult = SendResult.Sent;
                    sent.Add(task);
                }
            return Task.CompletedTask;
        }
    }
}
