/*
 * HTTP response whose body is produced by a caller-supplied delegate that writes directly into the
 * output stream.
 */
namespace Veldario.SoltaVel.Modules.Api.Http
{
    using System;

    public class ActionHttpResponce : BaseHttpResponce, IResponse
    {
        public ActionHttpResponce()
        {
        }

        public ActionHttpResponce(Action<System.IO.Stream> action)
        {
            Action = action;
        }

        public ActionHttpResponce(string contentType, Action<System.IO.Stream> action)
            : base(contentType)
        {
            Action = action;
        }

        public Action<System.IO.Stream> Action { get; set; }

        /// <summary>
        /// Action must be set before the body is written; the parameterless constructor leaves it
        /// unset.
        /// </summary>
        public override void Contents(System.IO.Stream stream)
        {
            Action.Invoke(stream);
        }
    }
}
