namespace Veldario.SoltaVel.Modules.Api.Http
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Generic wrapper: passes typeof(T) to the context's Bind and casts the result.
        /// </summary>
        public static T Bind<T>(this IHttpContext context)
        {
            return (T)context.Bind(typeof(T));
        }
    }
}
