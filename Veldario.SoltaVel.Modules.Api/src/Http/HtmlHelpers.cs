/*
 * Gives view templates access to the model, the current request context and the signed-in user.
 * User data is read through the user provider on every access and is never cached. Raw marks text
 * so that it is not HTML-encoded.
 */
namespace Veldario.SoltaVel.Modules.Api.Http
{
    public partial class HtmlHelpers<TModel>
    {
        private readonly ICurrentUserProvider currentUserProvider;

        public HtmlHelpers(
            ICurrentUserProvider currentUserProvider,
            IHttpContext renderContext,
            TModel model)
        {
            this.currentUserProvider = currentUserProvider;
            this.RenderContext = renderContext;
            this.Model = model;
        }

        public TModel Model { get; set; }

        public IHttpContext RenderContext { get; set; }

        public IHtmlString Partial(string viewName)
        {
            // Delegates to the two-argument overload, passing null as the second argument.
            return Partial(viewName, null);
        }

        public IHtmlString Raw(string text)
        {
            return new NonEncodedHtmlString(text);
        }

        public string CurrentLocale
        {
            get
            {
                // The locale is the culture name of the render context, so it follows whatever
                // culture that context carries.
                return this.RenderContext.Culture.Name;
            }
        }

        public Entities.Roles.UserInfo CurrentUser
        {
            get { return this.currentUserProvider.CurrentUser; }
        }

        public bool IsAuthenticated
        {
            // A user counts as authenticated only when the provider returns a non-null
            // CurrentUser.
            get { return this.currentUserProvider.CurrentUser != null; }
        }
    }
}
