/*
 * Keeps a log of preconfiguration step attempts. Each success or failure appends a new entry
 * stamped with the step's id, version and attempt time, and a failure also stores its exception.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One logged attempt: which step ran, its version, when it ran, whether it succeeded, and the
    /// exception if it failed.
    /// </summary>
    public class PreconfigurationStepInfo
    {
        public string RecId { get; set; }

        public Version Version { get; set; }

        public DateTime? LastAttemptDate { get; set; }

        public bool PerformedWithSuccess { get; set; }

        public Exception Exception { get; set; }
    }


    public class PreconfigurationConfig
    {
        private List<PreconfigurationStepInfo> _preconfigurationStepInfos;

        public List<PreconfigurationStepInfo> PreconfigurationStepInfos
        {
            // The list is created lazily, so this getter never returns null, even after null has
            // been assigned.
            get { return _preconfigurationStepInfos ?? (_preconfigurationStepInfos = new List<PreconfigurationStepInfo>()); }
            set { _preconfigurationStepInfos = value; }
        }

        public void UpdateOnSuccess(IPreconfigurationStepBase step)
        {
            var stepInfo = StepInfoFromStep(step);
            stepInfo.PerformedWithSuccess = true;
            // This appends rather than replaces, so repeated runs of the same step leave several
            // entries in the list.
            PreconfigurationStepInfos.Add(stepInfo);
        }

        public void UpdateOnFailure(IPreconfigurationStepBase step, Exception ex)
        {
            var stepInfo = StepInfoFromStep(step);
            stepInfo.PerformedWithSuccess = false;
            stepInfo.Exception = ex;
            PreconfigurationStepInfos.Add(stepInfo);
        }

        /// <summary>
        /// LastAttemptDate uses local time from DateTime.Now, while OneTimeJob dates are kept in
        /// UTC.
        /// </summary>
        private static PreconfigurationStepInfo StepInfoFromStep (IPreconfigurationStepBase step)
        {
            return new PreconfigurationStepInfo
            {
                RecId = step.RecId,
                Version = step.Version,
                LastAttemptDate = DateTime.Now
            };
        }
    }
}
