/*
 * Runs a one-time push job that sends a file's repository changes toward a destination. When the
 * job ends as Complete, it also tells the listed participants that the file changed. TryToPush
 * picks the route: with no destination it pushes to the origin, with an instance id it pushes to
 * that instance's remote, and with a user id it pushes to the first discovered server of that
 * user. Each route compares the connection revision with the job's FileRevision and completes
 * without pushing if they differ. Most retry paths move job.Date forward by a random delay.
 */
using System;
using Veldario.AttributeSource;
using System.Collections.Generic;
using System.Linq;
using NLog;

namespace Veldario.SoltaVel.Modules.Api.Jobs
{
	using Veldario.SoltaVel.Modules.Api.Messaging;
	using Veldario.SoltaVel.Modules.Api.Notifications;

	public class PushJobPerformer : IOneTimeJobPerformer
	{
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
		private readonly IFileRepository repository;
		private readonly IApplication application;
		private readonly Func<SendMessageTask> sendMessageTaskFactory;
		private readonly IMessagingService messagingService;
		private readonly IServerDiscovery serverDiscovery;

		/// <summary>
		/// Supplies the random part added to every retry delay below.
		/// </summary>
		private Random random = new Random();

		public PushJobPerformer(
			IFileRepository repository,
			IApplication application,
			Func<SendMessageTask> sendMessageTaskFactory,
			IMessagingService messagingService,
			IServerDiscovery serverDiscovery)
		{
			this.repository = repository;
			this.application = application;
			this.sendMessageTaskFactory = sendMessageTaskFactory;
			this.messagingService = messagingService;
			this.serverDiscovery = serverDiscovery;
		}

		public string RecId => Id;

		public static string Id => typeof(PushJobPerformer).FullName;

		public OneTimeJobResult Perform(OneTimeJob job)
		{
			// Throws InvalidCastException when the job is not a PushJob.
			var data = (PushJob)job;
			var result = TryToPush(job, data);
			// A revision mismatch also returns Complete, so participants are notified in that case
			// too; a Retry result sends nothing.
			if (result == OneTimeJobResult.Complete)
			{
				SendMessagesTo(data);
			}
			return result;
		}

		private void SendMessagesTo(PushJob data)
		{
			if (data.ParticipantsToNotify == null) return;
			if (data.ParticipantsToNotify.Length == 0) return;

			// Wait blocks until the send finishes, so Perform returns only after all messages are
			// handed to the messaging service.
			this
				.messagingService
				.SendAsync(SendMessageTasks(data.FileId, data.ParticipantsToNotify).ToArray())
				.Wait();
		}

		private OneTimeJobResult TryToPush(OneTimeJob job, PushJob data)
		{
			// When both destinations are set, the instance id wins, because its branch is tested
			// before the user id branch.
			if (string.IsNullOrEmpty(data.DestinationInstanceId)
				&& string.IsNullOrEmpty(data.DestinationUserId))
			{
				return PushToOrigin(job, data);
			}
			else if (!string.IsNullOrEmpty(data.DestinationInstanceId))
			{
				// This branch has no catch, so a failure to connect or push leaves Perform as an
				// exception.
				using (var connection
					= this.repository.Connect(data.FileId))
				{
					if (connection.Revision != data.FileRevision)
					{
						return OneTimeJobResult.Complete;
					}
					connection.Push(connection.GetRemoteNameByInstanceId(data.DestinationInstanceId));
				}
				return OneTimeJobResult.Complete;
			}
			else if (!string.IsNullOrEmpty(data.DestinationUserId))
			{
				return PushToUser(job, data);
			}

			return OneTimeJobResult.Complete;
		}

		private OneTimeJobResult PushToUser(OneTimeJob job, PushJob data)
		{
			try
			{
				using (var connection
					= this.repository.Connect(data.FileId, TimeSpan.FromSeconds(2)))
				{
					if (connection.Revision != data.FileRevision)
					{
						return OneTimeJobResult.Complete;
					}

					var servers = this.serverDiscovery
						.GetServers()
						.Where(x => x.UserId == data.DestinationUserId)
						.ToList();

					// No server is known for the user yet: retry after 10 + Next(40) seconds, so
					// between 10 and 49 seconds from now.
					if (servers.Count == 0)
					{
						job.Date = DateTime.UtcNow.AddSeconds(10 + random.Next(40));
						return OneTimeJobResult.Retry;
					}

					// Only the first matching server is used; Push and Pull receive remoteName as
					// it is, null included.
					var remoteName = connection.GetRemoteNameByInstanceId(servers[0].InstanceId);
					try
					{
						if (remoteName == null)
						{
							connection.Push(null);
						}
						else
						{
							connection.Push(remoteName);
						}
					}
					catch (DefaultImpl.ServerNotFoundException)
					{
						// The delay is 20 + Next(120) seconds, so between 20 and 139 seconds.
						job.Date = DateTime.UtcNow.AddSeconds(20 + random.Next(120));
						return OneTimeJobResult.Retry;
					}
					catch (Exceptions.NeedPullException)
					{
						// On NeedPullException the file is pulled from the same remote, and the
						// job completes without pushing again.
						if (remoteName == null)
						{
							connection.Pull(null);
						}
						else
						{
							connection.Pull(remoteName);
						}
						return OneTimeJobResult.Complete;
					}
				}
				return OneTimeJobResult.Complete;
			}
			catch (TimeoutException)
			{
				return OneTimeJobResult.Retry;
			}
		}

		private OneTimeJobResult PushToOrigin(OneTimeJob job, PushJob data)
		{
			try
			{
				using (var connection = this.repository.Connect(data.FileId))
				{
					if (connection.Revision != data.FileRevision)
					{
						return OneTimeJobResult.Complete;
					}

					try
					{
						connection.Push();
					}
					catch (DefaultImpl.ServerNotFoundException)
					{
						job.Date = DateTime.UtcNow.AddSeconds(20 + random.Next(120));
						return OneTimeJobResult.Retry;
					}
					catch (Exceptions.NeedPullException)
					{
						connection.Pull();
						return OneTimeJobResult.Complete;
					}
				}
			}
			catch (Exception)
			{
				// Catches every other exception, including failures of Connect and Pull; the delay
				// is 120 + Next(300) seconds, so between 120 and 419 seconds.
				job.Date = DateTime.UtcNow.AddSeconds(120 + random.Next(300));
				return OneTimeJobResult.Retry;
			}

			return OneTimeJobResult.Complete;
		}

		private List<SendMessageTask> SendMessageTasks(string fileId, IEnumerable<string> participants)
		{
			// One message is built once and shared by every task in the list.
			var message = this.PrepareMessage(fileId);
			var result = new List<SendMessageTask>();

			foreach (var participant in participants)
			{
				// The guard skips building the interpolated string when debug logging is off.
				if (Logger.IsDebugEnabled)
				{
					Logger.Debug($"Уведомляем {participant} что дело {fileId} изменилось");
				}
				var task = this.sendMessageTaskFactory();
				task.DestinationId = participant;
				task.Message = message;
				result.Add(task);
			}

			return result;
		}

		public Message PrepareMessage(string fileId)
		{
			var instanceId = this.application.InstanceId;

			// The notification carries the file id and this application's instance id; the message
			// name is the attribute type's full name.
			var notification = new FileChangedAttribute()
			{
				RecId = fileId,
				ApplicationId = instanceId
			};

			var message = new Message(typeof(FileChangedAttribute).FullName);
			message.Attributes.OverrideAttribute(notification);

			return message;
		}
	}
}
