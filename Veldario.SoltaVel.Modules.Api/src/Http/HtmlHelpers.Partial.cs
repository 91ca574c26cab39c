namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// Renders named partial views through the render context.
    /// </summary>
    public partial class HtmlHelpers<TModel>
    {
        /// <summary>
        /// The partial is rendered by the HTTP host with the given model and written without encoding.
        /// </summary>
        public IHtmlString Partial(string viewName, object model)
        {
            return new NonEncodedHtmlString(this.RenderContext.RenderPartial(viewName, model));
        }
    }
}
