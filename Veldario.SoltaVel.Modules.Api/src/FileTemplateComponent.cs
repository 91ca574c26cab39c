using Veldario.AttributeSource.Json;

namespace Veldario.SoltaVel.Modules.Api
{
    public sealed class FileTemplateComponent
    {
        private JsonSerializableAttributeSource attributes = new JsonSerializableAttributeSource();
        private string recId;
        private string typeId;
        /// <summary>
        /// The argument is not used; this constructor behaves like the parameterless one.
        /// </summary>
        public FileTemplateComponent(IFileComponent selectedNewComponent)
        {
            
        }

        public FileTemplateComponent()
        {
            
        }

        /// <summary>
        /// Атрибуты компонента, наследованные от Шаблона Компонента
        /// </summary>
        public JsonSerializableAttributeSource Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }

        /// <summary>
        /// Компоненты по шаблону НЕ бывают рутевыми
        /// </summary>
        public string RecId
        {
            get { return recId; }
            set { recId = value; }
        }

        /// <summary>
        /// "Id Вида" - известна на создании Шаблона. Для компонентов по шаблону НЕ бывает RootComponentKindKey
        /// </summary>
        public string TypeId
        {
            get { return typeId; }
            set { typeId = value; }
        }
    }
}
