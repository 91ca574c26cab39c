/*
 * Keeps a registry of server endpoints reported by discovery, keyed by instance id, user id and
 * URI, with a count of the reports still outstanding for each. A discovery report raises the count
 * and, while the endpoint has no confirmed handshake, starts an asynchronous handshake with every
 * protocol that supports its URI. Results whose user matches the key are kept sorted by delay, and
 * that user is added to the user repository if absent. A loss report lowers the count and drops
 * the entry at zero. Failed handshakes queue the endpoint for retry, and each periodic job run
 * retries up to five of them within a per-instance budget.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using NLog;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class DefaultServerDiscovery : IServerDiscovery, IJob
	{
		protected static Logger logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Composite key of instance id, user id and endpoint URI; two reports share a map entry
		/// only when all three are equal.
		/// </summary>
		internal struct DiscoveredServerEndpointKey
		{
			private readonly Uri _endpoint;
			private readonly string _instanceId;
			private readonly string _userId;

			public DiscoveredServerEndpointKey(string serverId, string userId, Uri uri)
			{
				_instanceId = serverId;
				_userId = userId;
				_endpoint = uri;
			}

			public Uri Endpoint
			{
				get { return _endpoint; }
			}

			public string InstanceId
			{
				get { return _instanceId; }
			}

			public string UserId
			{
				get { return _userId; }
			}


			public static bool operator ==(DiscoveredServerEndpointKey left, DiscoveredServerEndpointKey right)
			{
				return left.Equals(right);
			}

			public static bool operator !=(DiscoveredServerEndpointKey left, DiscoveredServerEndpointKey right)
			{
				return !left.Equals(right);
			}

			public bool Equals(DiscoveredServerEndpointKey other)
			{
				// The static object.Equals is used per field, so two null fields compare equal and
				// Uri compares by value.
				return Equals(other._instanceId, _instanceId) && Equals(other._userId, _userId) && Equals(other._endpoint, _endpoint);
			}

			public override bool Equals(object obj)
			{
				if (ReferenceEquals(null, obj)) return false;
				if (obj.GetType() != typeof (DiscoveredServerEndpointKey)) return false;
				return Equals((DiscoveredServerEndpointKey) obj);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// Instance id and endpoint must be non-null here, while a null user id is
					// simply left out; each field is folded in by multiplying by 397 and XOR-ing,
					// and unchecked lets the product wrap.
					int result = _instanceId.GetHashCode();
					if (_userId != null) result = (result*397) ^ _userId.GetHashCode();
					result = (result*397) ^ _endpoint.GetHashCode();
					return result;
				}
			}

			public override string ToString()
			{
				// Falls back to the struct's type name when there is no endpoint.
				return Endpoint == null ? base.ToString() : Endpoint.ToString();
			}
		}

		/// <summary>
		/// Serves twice: the number of queue pulls per job run and the starting retry budget per
		/// instance.
		/// </summary>
		private const int countTests = 5;
		/// <summary>
		/// Every insert, removal and count change happens under counterGate; the query methods
		/// enumerate it without locking.
		/// </summary>
		readonly ConcurrentDictionary<DiscoveredServerEndpointKey, DiscoveredServerEndpoint> endpointMap = new ConcurrentDictionary<DiscoveredServerEndpointKey, DiscoveredServerEndpoint>();
		readonly IEnumerable<IHandshakeProtocol> _handshakeProtocols;
		private readonly IRepositoryCache<UserInfo> _userRepository;
		/// <summary>
		/// Makes the repository's Contains-then-Create step atomic, since handshake continuations
		/// can finish on several threads at once.
		/// </summary>
		readonly object userRepositoryLock = new object();
		/// <summary>
		/// Ties the map lookup to the count change, so a loss report cannot remove an entry between
		/// a concurrent discovery's GetOrAdd and its increment.
		/// </summary>
		readonly object counterGate = new object();
		private ConcurrentQueue<DiscoveredServerEndpoint> queueDiscoveryDiscoveredServerEndpoints = new ConcurrentQueue<DiscoveredServerEndpoint>(); //очередь найденных серверов при ошибке handshake
		/// <summary>
		/// Keyed by instance id, so all endpoints of one instance share a budget; it is set once,
		/// when the instance is first queued, and afterwards only decremented.
		/// </summary>
		private ConcurrentDictionary<string, int> dictionaryCountTryEndpoint = new ConcurrentDictionary<string, int>(); //словарь попыток найти сервер
		private CancellationTokenSource _cancelationTokenSource = new CancellationTokenSource();

		public DefaultServerDiscovery(IEnumerable<IHandshakeProtocol> handshakeProtocols, IRepositoryCache<UserInfo> userRepository)
		{
			_handshakeProtocols = handshakeProtocols;
			_userRepository = userRepository;
		}

		#region IServerDiscovery

		/// <summary>
		/// Получить все доступные серверы. Будут выбраны серверы, для которых успешно прошел handshake
		/// Инкапсулирует дубликаты (если был обнаружен один и тот же сервер несколько раз через разные протоколы))
		/// для каждого сервера возвращаются все его endpoint'ы
		/// </summary>
		/// <returns></returns>
		public IEnumerable<IDiscoveredServer> GetServers()
		{
			// Groups by an (instance, user) tuple, which compares by value; for example, two
			// verified URIs of instance A for user u become one server listing both URIs with
			// their delays.
			return endpointMap
				.Select(x => x.Value) // из мапы
				.Where(x => x.RefCounter > 0 && x.HasHandshakes) // выбираем только живые и верифицированные
// ReSharper disable once PossibleNullReferenceException
				.ToLookup(x => new Tuple<string, string>(x.Key.InstanceId, x.Key.UserId)) // Группируем по идентификатору инстанса и пользователю
// ReSharper disable once PossibleNullReferenceException
				.Select(x => BuildServerInfo(x)) // строим результирующие объекты
				.ToArray();
		}

		private static DiscoveredServer BuildServerInfo(IGrouping<Tuple<string, string>, DiscoveredServerEndpoint> instance)
		{
			return new DiscoveredServer
			{
// ReSharper disable once PossibleNullReferenceException
				InstanceId = instance.Key.Item1,
// ReSharper disable once PossibleNullReferenceException
				UserId = instance.Key.Item2,

				Endpoints = instance
// ReSharper disable once PossibleNullReferenceException
					.Select(a => new DiscoveredServerUriInfo {Delay = a.Delay, Uri = a.Key.Endpoint})
					.ToArray(),
			};
		}

		/// <summary>
		/// Список uri, по которым пользователь доступен. Выбирается по совпадению userId с пользователем в ключе endpoint'а.
		/// </summary>
		/// <param name="userId"></param>
		/// <returns></returns>
		public IEnumerable<Uri> GetUserEndpoints(string userId)
		{
			// The count is not read here; entries leave the map when it reaches zero, and only
			// endpoints with a confirmed handshake are returned.
			return endpointMap
				.Where(x => x.Key.UserId == userId && x.Value.HasHandshakes)
				.Select(x => x.Key.Endpoint)
				.ToArray();
		}

		/// <summary>
		/// Обработчик события обнаружил сервер
		/// </summary>
		/// <param name="serverId">Id сервера</param>
		/// <param name="endpoint">endpoint сервера</param>
		/// <param name="userId">Id пользователя</param>
		/// <param name="cancellationToken"></param>
		public void ServerEndpointDiscovered(string serverId, string userId, Uri endpoint, CancellationToken cancellationToken)
		{
			if(logger.IsDebugEnabled) logger.Debug(String.Format("ServerEndpointDiscovered({0},{1},{2})",serverId, userId, endpoint));
			DiscoveredServerEndpoint server = null;

			// A repeated report of the same key reuses the entry and only raises its count, so two
			// reports need two loss reports before removal.
			lock (counterGate)
			{
				var key = new DiscoveredServerEndpointKey(serverId, userId, endpoint);
				server = endpointMap.GetOrAdd(key, x => new DiscoveredServerEndpoint(key));
				server.IncRefCounter();
			}

			// Runs outside the lock; a verified endpoint skips it, while an unverified one starts
			// a fresh round on every report.
			Handshake(server, cancellationToken);

			if (logger.IsDebugEnabled)logger.Debug(String.Format("complete ServerEndpointDiscovered({0},{1},{2})", serverId, userId, endpoint));
		}

		/// <summary>
		/// Обработчик события потерял сервер
		/// </summary>
		/// <param name="serverId">Id сервера</param>
		/// <param name="endpoint">endpoint сервера</param>
		/// <param name="userId">Id пользвателя</param>
		public void ServerEndpointLost(string serverId, string userId, Uri endpoint)
		{
			if (logger.IsDebugEnabled) logger.Debug(String.Format("ServerEndpointLost({0},{1},{2})", serverId, userId, endpoint));
			var key = new DiscoveredServerEndpointKey(serverId, userId, endpoint);
			DiscoveredServerEndpoint server;

			lock (counterGate)
			{
				if (endpointMap.TryGetValue(key, out server))
				{

					server.DecRefCounter();

					// A loss for an unknown key is ignored; removal happens under the same lock as
					// the decrement, once the last report is withdrawn.
					if (server.RefCounter == 0)
						endpointMap.TryRemove(key, out server);
				}
			}
			if (logger.IsDebugEnabled) logger.Debug(String.Format("complete ServerEndpointLost({0},{1},{2})", serverId, userId, endpoint));
		}

		/// <summary>
		/// Пользователь онлайн на текущем сервере?
		/// </summary>
		/// <param name="userId">логин пользователя</param>
		/// <returns></returns>
		public bool IsUserOnline(string userId)
		{
			// Delay is non-null only when the fastest confirmed result carried a delay, so a
			// verified endpoint whose best result has none does not count.
			return endpointMap.Any(x => x.Key.UserId == userId && x.Value.Delay != null);
		}

		#endregion

		private void CompleteHandshake(DiscoveredServerEndpoint server, HandshakeResult handshakeResult, IHandshakeProtocol protocol)
		{
			// A null result is dropped; otherwise it is confirmed only when the user id it reports
			// equals the key's user id.
			if (handshakeResult == null) return;
			handshakeResult.UserConfirmed = handshakeResult.UserInfo.RecId == server.Key.UserId;
			// Every result is stored, but only confirmed ones become visible through HasHandshakes
			// and Delay.
			server.AddHandshake(handshakeResult);

			if (!handshakeResult.UserConfirmed) return;

			// Only confirmed users reach the repository, and an existing record is left unchanged.
			lock (userRepositoryLock)
			{
				if (!_userRepository.Contains(handshakeResult.UserInfo.RecId))
				{
					_userRepository.Create(handshakeResult.UserInfo.RecId, handshakeResult.UserInfo);
				}
			}
		}

		private void Handshake(DiscoveredServerEndpoint server, CancellationToken cancellationToken)
		{
			// Once any confirmed result exists no protocol is contacted again; with no supporting
			// protocol the endpoint stays unverified.
			if (!server.HasHandshakes)
			{
				var protocols = _handshakeProtocols.Where(p => p.Supports(server.Key.Endpoint));
				foreach (var protocol in protocols)
				{
					HandshakeByProtocol(server, protocol, cancellationToken);
				}
			}
		}

		private void HandshakeByProtocol(DiscoveredServerEndpoint server, IHandshakeProtocol handshakeProtocol, CancellationToken cancellationToken)
		{
			if (logger.IsDebugEnabled)
			{
				logger.Debug("initiate handshake with {0} by {1}", server, handshakeProtocol);
			}
			// Only starts the protocol task; the continuation handles its outcome, so this method
			// returns before the handshake ends.
			var task = handshakeProtocol.Handshake(server.Key.Endpoint, cancellationToken);
			// The endpoint itself is queued for retries, so a retry's result reaches the entry
			// held in endpointMap.
			task.ContinueWith(t =>
			                  	{
			                  		HandshakeResult handshakeResult;
			                  		try
			                  		{
			                  			// Reading Result rethrows a faulted or cancelled protocol
			                  			// task, so both cases take the retry path.
			                  			handshakeResult = t.Result;
			                  		}
			                  		catch (Exception e)
			                  		{
			                  			if (logger.IsWarnEnabled)
			                  			{
			                  				logger.WarnException("Ошибка в handshake", e);
			                  			}

			                  			// Contains compares object references, so an endpoint
			                  			// already waiting in the queue is not queued twice.
			                  			if (!queueDiscoveryDiscoveredServerEndpoints.Contains(server))
			                  			{
			                  				queueDiscoveryDiscoveredServerEndpoints.Enqueue(server);
			                  				// The budget is added only the first time an instance
			                  				// is queued, so later failures of that instance spend
			                  				// what remains instead of restoring it.
			                  				if (!dictionaryCountTryEndpoint
			                  				     .ContainsKey(server.Key.InstanceId))
			                  					dictionaryCountTryEndpoint.TryAdd(server.Key.InstanceId,countTests);
			                  			}

			                  			return;
			                  		}
			                  		// A handshake that finishes after cancellation is discarded
			                  		// rather than recorded.
			                  		if (cancellationToken.IsCancellationRequested) return;
			                  		CompleteHandshake(server, handshakeResult, handshakeProtocol);
			                  	}, cancellationToken);
		}

		/// <summary>
		/// Вторая очередь серверов, при ошибке в handshake
		/// </summary>
		/// <param name="cancellationToken"></param>
		private void StartNewTaskInternal(CancellationToken cancellationToken)
		{
			//запускаем проверку первых 5 серверов на очереди
			for (int i = 0; i < countTests; i++)
			{
				// Cancellation is checked before each pull and ends the run with an
				// OperationCanceledException.
				cancellationToken.ThrowIfCancellationRequested();
				DiscoveredServerEndpoint discoveredServerEndpoint;
				// An empty queue leaves the variable null and the loop moves on, so a run may
				// retry fewer than five endpoints.
				queueDiscoveryDiscoveredServerEndpoints.TryDequeue(out discoveredServerEndpoint);
				if (discoveredServerEndpoint != null)
				{
// ReSharper disable once PossibleNullReferenceException
					if (dictionaryCountTryEndpoint[discoveredServerEndpoint.Key.InstanceId] > 0)
					{
// ReSharper disable once PossibleNullReferenceException
						dictionaryCountTryEndpoint[discoveredServerEndpoint.Key.InstanceId]--;
						// For example, an instance first queued gets budget 5; each retry here
						// lowers it by one, and at 0 a dequeued endpoint is dropped. A retry that
						// fails again re-enters the queue through HandshakeByProtocol.
						Handshake(discoveredServerEndpoint, cancellationToken);
					}
				}
			}

		}

		#region IJob

		public bool IsThreadSafe
		{
			get { return false; }
		}

		public double Period
		{
			get { return 10*60; } // 10 минут
		}

		public double Priority
		{
			get { return 100; }
		}

		public string RecId
		{
			// The full type name, so every instance of this class reports the same id.
			get { return GetType().FullName; }
		}

		public Task StartNewTask()
		{
			if (_cancelationTokenSource == null) _cancelationTokenSource = new CancellationTokenSource();
			// The token is captured at start, so Cancel's later swap of the source still reaches
			// this run through the old token.
			var token = _cancelationTokenSource.Token;
			return Task.Factory.StartNew(() =>
			                             StartNewTaskInternal(token), token);
		}

		public void Cancel(Task task)
		{
			// Signals the running task and replaces the source so the next StartNewTask gets a
			// live token; the task argument is not used.
			if (_cancelationTokenSource != null) _cancelationTokenSource.Cancel();
			_cancelationTokenSource = new CancellationTokenSource();
		}

		#endregion



		internal class DiscoveredServer : IDiscoveredServer
		{
			public IEnumerable<DiscoveredServerUriInfo> Endpoints { get; set; }
			public string InstanceId { get; set; }
			public string UserId { get; set; }
		}

		internal class DiscoveredServerEndpoint
		{
			/// <summary>
			/// Confirmed results sorted by ascending delay, rebuilt on each AddHandshake and
			/// replaced whole, so lock-free readers see either the old or the new array.
			/// </summary>
			protected HandshakeResult[] resultsArray;
			readonly DiscoveredServerEndpointKey _key;

			public DiscoveredServerEndpoint(DiscoveredServerEndpointKey key)
			{
				_key = key;
			}

			public double? Delay
			{
				get
				{
					// Null before any result and when none is confirmed; otherwise the first
					// element is the fastest, thanks to the sort in AddHandshake.
					if (resultsArray == null) return null;
					var fastest = resultsArray.FirstOrDefault();
					if (fastest == null) return null;
					return fastest.Delay;
				}
			}

			public bool HasHandshakes
			{
				get { return resultsArray != null && resultsArray.Length > 0; }
			}

			public DiscoveredServerEndpointKey Key
			{
				get { return _key; }
			}

			public void IncRefCounter()
			{
				Interlocked.Increment(ref refCounter);
			}

			public void DecRefCounter()
			{
				Interlocked.Decrement(ref refCounter);
			}

			public int RefCounter
			{
				get { return refCounter; }
			}

			protected List<HandshakeResult> results = new List<HandshakeResult>();
			int refCounter = 0;


			public void AddHandshake(HandshakeResult result)
			{
				lock (results)
				{
					results.Add(result);
					// OrderBy puts null delays before any number, so a confirmed result without a
					// delay sorts first and makes Delay return null.
					resultsArray = results
						.Where(x => x.UserConfirmed)
						.OrderBy(x => x.Delay)
						.ToArray();
				}
			}

			/// <summary>
			/// Возвращает UserInfo, полученные от протоколов
			/// </summary>
// ReSharper disable once UnusedMember.Global
			public UserInfo GetUser()
			{
				UserInfo userInfo;
				// Needs at least one prior AddHandshake, since resultsArray is null until then;
				// returns the user of the fastest confirmed result that carries one.
				lock (results)
					userInfo = resultsArray.Where(handshakeResult => handshakeResult.UserConfirmed && handshakeResult.UserInfo != null)
					           		.Select(handshakeResult => handshakeResult.UserInfo).FirstOrDefault();
				return userInfo;
			}

			public override string ToString()
			{
				return _key.ToString();
			}
		}
	}
}
