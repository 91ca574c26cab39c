namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Holds a value of an item; assigning it marks the owning item changed.
    /// </summary>
    public class FileItemObserver<T>
    {
        private readonly FileItem owner;
        private T value;

        public FileItemObserver(FileItem owner, T value)
        {
            this.owner = owner;
            this.value = value;
        }

        public T Value
        {
            get { return value; }
            set
            {
                this.value = value;
                owner.Invalidate();
            }
        }
    }
}
