using System;
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.Example.Host
{
    /// <summary>
    /// Stand-in for a plug-in's task (ITask), kept as the Data of its component: a closed task is complete.
    /// </summary>
    public class HostTask : ITask
    {
        public string FullRecId { get; set; }

        public string Title { get; set; }

        public DateTime? CreateDate { get; set; }

        public DateTime? EndDate { get; set; }

        public UserInfo Performer { get; set; }

        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)] // read into a new item, not into the shared StatusItem.Opened
        public StatusItem Status { get; set; } = StatusItem.Opened;

        public string Comment { get; set; }

        public float GetCompleteness() => Status != null && Status.IsClosed ? 1f : 0f;
    }
}
