namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Маркер "файл существует": передаётся в конструктор File для файла, загруженного из хранилища.
    /// </summary>
    public sealed class ExistingMarker
    {
        public static readonly ExistingMarker Instance = new ExistingMarker();

        private ExistingMarker()
        {
        }
    }
}
