namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// HTML text kept and given back as it is, without encoding.
    /// </summary>
    public class NonEncodedHtmlString : IHtmlString
    {
        private readonly string text;

        public NonEncodedHtmlString(string text)
        {
            this.text = text;
        }

        public string ToHtmlString()
        {
            return text;
        }

        public override string ToString()
        {
            return text;
        }
    }
}
