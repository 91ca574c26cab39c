/*
 * Polls a one-time job repository on a single-shot timer, hands each due job to the performer
 * whose RecId matches the job's PerformerId, and writes each outcome back to the repository. The
 * repository's JobCreated event increments a counter. While that counter is zero, the repository
 * is queried at most once every 5 seconds. The first tick calls repository.Reset before fetching.
 * Each tick fetches up to 16 due jobs and marks them in progress. It then runs each one on a task
 * whose continuation removes, updates or reschedules the job. The timer is re-armed after every
 * tick until Stop disposes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using NLog;
using Timer = System.Timers.Timer;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class DefaultOneTimeJobPerformer : IService
	{
		public DefaultOneTimeJobPerformer(IOneTimeJobRepository repository, IEnumerable<IOneTimeJobPerformer> availablePerformers)
		{
			this.repository = repository;
			repository.JobCreated += OnJobCreated;
			// Performers are sorted by RecId so that GetPerformer can binary-search the parallel
			// id array, which shares the same order and default string comparison.
			this.availablePerformers = availablePerformers.OrderBy(x => x.RecId).ToArray();
			availablePerformerIds = this.availablePerformers.Select(x => x.RecId).ToArray();
		}

		public event EventHandler IsRunningChanged;

		public bool IsRunning
		{
			get { return isRunning; }
			private set
			{
				if (isRunning != value)
				{
					isRunning = value;
					try
					{
						// An exception from a handler is only logged, and isRunning keeps its new
						// value.
						if (IsRunningChanged != null) IsRunningChanged(this, new EventArgs());
					}
					catch (Exception e)
					{
						if (logger.IsErrorEnabled) logger.ErrorException(e.Message, e);
					}
				}
			}
		}

		public string RecId
		{
			get { return GetType().FullName; }
		}

		public void Start()
		{
			if (timer == null)
			{
				// AutoReset is false and StartNewTask re-enables the timer when it finishes, so
				// ticks never overlap. The 10 ms interval counts from the end of the previous
				// tick.
				timer = new Timer(10) { AutoReset = false };
				timer.Elapsed += StartNewTask;
				timer.Enabled = true;
			}
			IsRunning = timer != null;
		}

		public void StartNewTask(object sender, EventArgs args)
		{
			try
			{
				if (firstIteration)
				{
					firstIteration = false;
					PerformReset();
				}
				PerformJob();
			}
			catch (Exception e)
			{
				if (logger.IsErrorEnabled) logger.ErrorException("Ошибка в исполнении задачи", e);
			}
			// The timer is re-armed even after a failed tick, but not once Stop has set the timer
			// to null.
			if (timer != null) timer.Enabled = true;
		}

		public void Stop()
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
			IsRunning = timer != null;
		}

		private IOneTimeJobPerformer GetPerformer(string performerId)
		{
			// BinarySearch returns a negative index when the id is absent, and that is mapped to
			// null.
			int idx = Array.BinarySearch(availablePerformerIds, 0, availablePerformerIds.Length, performerId);
			if (idx < 0) return null;
			return availablePerformers[idx];
		}

		private void OnJobCreated(object sender, EventArgs e)
		{
			// The counter is changed with Interlocked because the event can fire on a thread other
			// than the timer thread.
			Interlocked.Increment(ref newJobsCounter);
		}

		/// <summary>
		/// An exception always turns into RetryAtNextStart. That outcome leaves the job with the
		/// in-progress marker. Complete deletes the job. Retry keeps any date the performer set,
		/// and if the date is still the marker it schedules the job one minute ahead.
		/// </summary>
		private void OneTimeJobComplete(OneTimeJob job, OneTimeJobResult result, Exception exception)
		{
			if (exception != null)
			{
				result = OneTimeJobResult.RetryAtNextStart;
			}
			switch (result)
			{
				case OneTimeJobResult.RetryAtNextStart:
					job.Date = OneTimeJob.InProgressDateMarker;
					repository.Update(job);
					break;
				case OneTimeJobResult.Complete:
					repository.Remove(job);
					break;
				case OneTimeJobResult.Retry:
					if (job.Date == OneTimeJob.InProgressDateMarker)
					{
						job.Date = DateTime.UtcNow.AddMinutes(1);
					}
					repository.Update(job);
					break;
				default:
					throw new ArgumentOutOfRangeException("result");
			}
		}

		private void PerformJob()
		{
			// The counter is read into a snapshot so the later CompareExchange clears it only if
			// no job was created meanwhile. For example, the snapshot is 2 and an event raises the
			// counter to 3. The fetch is empty, so the exchange fails and the counter stays 3, and
			// the next tick queries again.
			int newJobsCounterLocal = newJobsCounter;
			if (newJobsCounterLocal == 0)
			{
				// The first idle tick records when skipping began. Ticks return early until 5
				// seconds have passed, and then one query is made anyway.
				skipStartedAt = skipStartedAt ?? DateTime.UtcNow;
				if (DateTime.UtcNow.Subtract(skipStartedAt.Value).TotalSeconds < 5)
				{
					return;
				}
			}
			skipStartedAt = null;
			var jobs = repository.Get(DateTime.UtcNow, 16).ToArray();
			if (jobs.Length == 0)
			{
				Interlocked.CompareExchange(ref newJobsCounter, 0, newJobsCounterLocal);
				return;
			}
			foreach (var job in jobs)
			{
				PerformSingleJob(job);
			}
		}

		private void PerformReset()
		{
			repository.Reset();
			PerformJob();
		}

		private void PerformSingleJob(OneTimeJob job)
		{
			IOneTimeJobPerformer performer = GetPerformer(job.PerformerId);
			if (performer == null)
			{
				// A job with no matching performer is parked with the in-progress marker and is
				// never run.
				repository.Reschedule(job.RecId, OneTimeJob.InProgressDateMarker);
				return;
			}
			repository.Reschedule(job.RecId, OneTimeJob.InProgressDateMarker);
			// The in-memory date is also set to the marker so that a Retry result from a performer
			// that did not change the date reschedules the job one minute ahead.
			job.Date = OneTimeJob.InProgressDateMarker;
			// The task is not awaited. PerformJob returns right away, so the jobs of one batch can
			// run at the same time as each other and as later ticks.
			Task<OneTimeJobResult> task = Task.Factory.StartNew(() => performer.Perform(job));
#pragma warning disable 4014
			task.ConfigureAwait(false);
#pragma warning restore 4014
			// Completion runs on another thread; finished.Result rethrows the performer's exception,
			// which is handled as RetryAtNextStart.
			task.ContinueWith(
				finished =>
				{
					try
					{
						OneTimeJobComplete(job, finished.Result, null);
					}
					catch (Exception e)
					{
						if (logger.IsErrorEnabled) logger.ErrorException("Ошибка выполнения задачи. Откладываем её на следующий запуск редока.", e);
						// This handles exceptions from both the performer (rethrown by Result) and
						// OneTimeJobComplete. It tries once more to store the job as
						// RetryAtNextStart.
						OneTimeJobComplete(job, OneTimeJobResult.RetryAtNextStart, e);
					}
				});
		}

		private readonly string[] availablePerformerIds;
		private readonly IOneTimeJobPerformer[] availablePerformers;
		private readonly IOneTimeJobRepository repository;
		private Timer timer;
		private static readonly Logger logger = LogManager.GetCurrentClassLogger();
		private bool firstIteration = true;
		private bool isRunning;
		/// <summary>
		/// The counter starts at 1 so that the first PerformJob queries immediately rather than
		/// waiting out the 5-second skip.
		/// </summary>
		private int newJobsCounter = 1;
		private DateTime? skipStartedAt;
	}
}
