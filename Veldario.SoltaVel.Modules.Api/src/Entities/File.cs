/*
 * Represents a file made of its common info, typed folders of items and a pending log record, and
 * saves it through a repository. The constructor of a new file (no existing marker) stamps its
 * creator and creation time from a freshly started log record. Later edits add modifications to
 * the LogRecord, which is created on first access and put into the file's log folder at once.
 * CommitChanges drops that record if it holds no modifications. It then either assigns an
 * identifier and creates the repository for a new file, or connects to the loaded revision and
 * updates it. After that the file counts as existing and the next edit starts a new record. The
 * task queries walk the component folder and pass each component whose FileComponent is an
 * ITaskComponent to that implementation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldario.AttributeSource;
using Veldario.AttributeSource.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.ModificationTypes;
using NLog;
using Newtonsoft.Json;



namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Файл
    /// </summary>

    [JsonConverter(typeof(FileJsonConverter))]
    public sealed class File
    {
        /// <summary>
        /// The Observer wrapper keeps the IsChanged flag that CommonInfoChanged reports.
        /// </summary>
        private readonly Observer<FileCommonInfo> commonInfo;
        readonly IFileComponentCollection componentCollection;
        readonly ICurrentUserProvider currentUserProvider;
        readonly IFileBuilder fileBuilder;
        readonly IFileRepository fileRepository;
        readonly FileFolders folders;
        readonly IFileIdentificatorProvider fileIdentificatorProvider;

        /// <summary>
        /// Маркер "файл существует"
        /// </summary>
        private ExistingMarker isExisting;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Null until LogRecord is first read, and set back to null by CommitChanges.
        /// </summary>
        private LogRecord logRecord;

        /// <summary>
        /// RecId Файла (первичный ключ в БД)
        /// </summary>
        private string recId;

        public File(IFileFolderCollection folders,
            IFileBuilder fileBuilder,
            IFileRepository fileRepository,
            ICurrentUserProvider currentUserProvider,
            FileCreated fileCreated,
            IFileComponentCollection componentCollection,
            FileCommonInfo commonInfo,
            IFileIdentificatorProvider fileIdentificatorProvider,
            ExistingMarker isExisting = null)
        {
            this.fileBuilder = fileBuilder;
            this.fileRepository = fileRepository;
            this.currentUserProvider = currentUserProvider;
            this.componentCollection = componentCollection;
            this.fileIdentificatorProvider = fileIdentificatorProvider;
            // A null marker means the file is new, and CommitChanges will create it rather than
            // update it.
            this.isExisting = isExisting;


            // A null commonInfo is replaced by an empty FileCommonInfo.
            this.commonInfo = new Observer<FileCommonInfo>(commonInfo ?? new FileCommonInfo());
            // Folders must exist before the block below, because reading LogRecord adds the new
            // record to the log folder through Folders.
            this.folders = new FileFolders(this, folders);

            if (isExisting == null)
            {
                CommonInfo.CreatedBy = currentUserProvider.CurrentUser;

                // Reading LogRecord here creates the record with DateTime.Now. The next line
                // copies that time, so CreatedAt equals the time of the creation log entry.
                this.AddLogRecord(fileCreated.Create(this.commonInfo.Value.Title));

                CommonInfo.CreatedAt = LogRecord.CreatedAt;
            }
        }

        /// <summary>
        /// сКЛАДСКИЕ ПАРАМЕТРЫ
        /// </summary>
        public IAttributeSource Attributes
        {
            get { return commonInfo.Value.Attributes; }
        }

        public FileCommonInfo CommonInfo
        {
            get { return commonInfo.Value; }
        }

        public bool CommonInfoChanged
        {
            get { return commonInfo.IsChanged; }
            // The assigned value is ignored, and any assignment resets the flag to false.
            internal set { commonInfo.IsChanged = false; }
        }

        public IFileComponentCollection ComponentCollection
        {
            get { return componentCollection; }
        }

        /// <summary>
        /// Папки файла
        /// </summary>
        public FileFolders Folders
        {
            get { return folders; }
        }

        /// <summary>
        /// True -> есть ФК, котоыре нужно выполнить после коммита.
        /// </summary>
        public bool HasBackgroundTasks
        {
            get
            {
                return ExtensionMethods.GetComponents(this).Any(component => component.HasBackgroundTasks);
            }
        }

        public bool HasLogRecord
        {
            get
            {
                // Unlike LogRecord, this does not create a record. It is true only when a record
                // exists and holds at least one modification.
                return logRecord != null && logRecord.Modifications != null && logRecord.Modifications.Any();
            }
        }

        /// <summary>
        /// True -> файл уже есть в БД
        /// </summary>
        public bool IsExisting
        {
            get { return isExisting != null; }
        }

        /// <summary>
        /// Читает/Создаёт запись в логе
        /// </summary>
        public LogRecord LogRecord
        {
            get
            {
                if (logRecord == null)
                {
                    logRecord = new LogRecord(currentUserProvider.CurrentUser, DateTime.Now);
                    // The record joins the log folder as soon as it is created. This is why
                    // CommitChanges must remove it again when it stays empty.
                    ExtensionMethods.GetLogs(this).Add(LogRecord);
                }

                return logRecord;
            }
        }

        /// <summary>
        /// Дата изменения.
        /// </summary>
        public DateTime ModifiedAt { get; set; }

        /// <summary>
        /// RecId Файла (первичный ключ в БД)
        /// </summary>
        public string RecID
        {
            get { return recId; }
            set
            {
                // Assigning the current value does nothing. Null may become a value once, and any
                // later change, including back to null, throws.
                if (recId != value)
                {
                    if (recId != null)
                        throw new InvalidOperationException("Нельзя менять установленный RecId");

                    recId = value;
                    // The folders are told the new RecId so their items follow the assigned key.
                    Folders.UpdateFileRecId();
                }
            }
        }

        /// <summary>
        /// Репозиторий файла
        /// </summary>
        [JsonIgnore]
        public IFileRepository Repository { get { return fileRepository; } }

        /// <summary>
        /// Архивная ревизия, к которой приджит файл.
        /// Если Revision == null -> работа над актуальной ревизией.
        /// </summary>
        public string Revision { get; internal set; }

        public bool CheckIfHasUnassigned()
        {
            foreach (var component in this.GetComponents())
            {
                var taskComponent = component.FileComponent as ITaskComponent;

                if (taskComponent != null)
                {
                    if (taskComponent.CheckIfHasUnassigned(component))
                        return true;
                }
            }

            return false;
        }

        public void CommitChanges()
        {
            if (logRecord != null)
            {
                // An unused record, created only by reading LogRecord, is removed so that empty
                // entries are not saved.
                if (!logRecord.HasModifications)
                    this.GetLogs().Remove(logRecord);
            }

            // A new file gets an identifier and creates its repository; an existing one is updated
            // against the revision it was loaded from.
            if (isExisting == null)
            {
                // The identifier is assigned with the current user's RecId before the repository
                // is created from the file.
                fileIdentificatorProvider.AssignIdentificator(this, currentUserProvider.CurrentUser.RecId, "");

                fileBuilder.CreateRepositoryByFile(fileRepository, this);

                // Later commits of this instance take the update branch.
                isExisting = ExistingMarker.Instance;
            }
            else
            {
                // The connection is opened on this file's RecID and Revision and is disposed once
                // the update finishes.
                using (var fileConnection = fileRepository.Connect(RecID, Revision))
                {
                    fileBuilder.UpdateRepositoryByFile(fileRepository, this, fileConnection);
                }
            }
            
            // The committed record stays in the log folder. The next edit starts a new record.
            logRecord = null;
        }

        /// <summary>
        /// Returns null when no component type matches TypeId or when its factory returns null.
        /// Otherwise it stamps the type id on the new component and adds it to the component
        /// folder.
        /// </summary>
        public Components.Component CreateComponentByTemplate(FileTemplateComponent fileTemplateComponent)
        {
            // ищем компонент по Id
            var selectedComponent = ComponentCollection.GetComponent(fileTemplateComponent.TypeId);

            if (selectedComponent != null)
            {
                var component = selectedComponent.CreateComponentByTemplate(this, fileTemplateComponent);

                if (component != null)
                {
                    component.ComponentTypeId = fileTemplateComponent.TypeId;

                    ExtensionMethods.GetComponents(this).Add(component);

                    return component;

                }
            }

            return null;
        }

        /// <summary>
        /// Возвращает содержимое полнотекстового индекса для текущего файла.
        /// </summary>
        /// <returns>содержимое полнотекстового индекса.</returns>
        public string FetchFullTextSearchContent()
        {
            // Takes every item of every folder, asks each for its text and drops null or empty
            // results. For example "a", "" and "b" join into "a b".
            var itemContents = Folders.
                SelectMany(folder => folder.Cast<FileItem>(), (folder, item) => item.FetchFullTextSearchContent()).
                Where(a => !string.IsNullOrEmpty(a));
            return string.Join(" ", itemContents);
        }

        /// <summary>
        /// Completeness - вычисляемая динамически характеристика; 
        /// показывает полноту заполнения Компонента актуальной информацией 
        /// Показатель выводится в виде графического индикатора. 
        /// Значение вычисляется как среднее арифметическое этого параметра 
        /// К:"Завершенность" для всех Заданий и ДЗ, назначенных данному 
        /// исполнителю и в рамках список(ах) согласования которых находится данный Комп. 
        ///  Уточн.: список(ы) согл. - содержат РК, с которыми связан данный Комп. 
        /// </summary>
        public float GetCompleteness()
        {
            // Averages only the components that report a value. For example 0.5, 1.0 and a null
            // give (0.5 + 1.0) / 2 = 0.75. With no values the result is 0.
            float result = 0f;
            int count = 0;

            foreach (var component in this.GetComponents())
            {
                var taskComponent = component.FileComponent as ITaskComponent;
                if (taskComponent == null)
                    continue;

                var completeness = taskComponent.GetComplitness(component);

                if (!completeness.HasValue) 
                    continue; 

                result += completeness.Value;
                count++;
            }

            return count != 0 ? result/count : 0f;
        }

        public FileItem GetFileItemById(string fullRecId)
        {
            if (fullRecId == null)
                return null;

            // The id splits at the first slash, backslash or platform separator into at most two
            // parts. "comments/abc" gives folder "comments" and item "abc", and "a/b/c" gives "a"
            // and "b/c". An id with no separator returns null.
            var parts = fullRecId.Split(new[] { '\\', '/', System.IO.Path.DirectorySeparatorChar }, 2);

            if (parts.Length != 2)
                return null;

            var folder = Folders.Get(parts[0]);

            if (folder == null)
                return null;

            return folder.Get(parts[1]);
        }

        /// <summary>
        /// Возвращает список исполнителей всех заданий данного компонента.
        /// </summary>
        public IEnumerable<string> GetTasksAssignees()
        {
            // The HashSet merges performers who appear in several components.
            var assignees = new HashSet<string>();
            //Добавляем ответственных из компонентов
            foreach (var component in this.GetComponents())
            {
                // Components without a FileComponent are skipped before the cast.
                if (component.FileComponent == null)
                    continue;
                var taskComponent = component.FileComponent as ITaskComponent;
                if (taskComponent != null)
                    assignees.UnionWith(taskComponent.GetPerformers(component));
            }

            return assignees.Distinct();
        }

        /// <summary>
        /// Возвращает список исполнителей всех нераспределенных заданий данного компонента.
        /// </summary>
        public IEnumerable<string> GetUncompleteTasksAssignees()
        {
            // Performers are merged across components without repeats.
            var assignees = new HashSet<string>();

            foreach (var component in this.GetComponents())
            {
                var taskComponent = component.FileComponent as ITaskComponent;
                
                if (taskComponent != null)
                    assignees.UnionWith(taskComponent.GetPerformerUncompleteTasks(component));
            }

            return assignees;
        }

        /// <summary>
        /// Returns at the first component that reports an overdue task.
        /// </summary>
        public bool HasOverdueTasksOnAnyone()
        {
            foreach (var component in this.GetComponents())
            {
                var taskComponent = component.FileComponent as ITaskComponent;
                if (taskComponent != null)
                {
                    if (taskComponent.HasOverdueTasksOnAnyone(component)) return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            // The doubled braces print literal { and } around the two values.
            return string.Format("File: {{ RecID:\"{0}\", Id:\"{1}\" }}", RecID, CommonInfo.Identificator);
        }

        private void PreprocessCommit()
        {
        }
    }
}
