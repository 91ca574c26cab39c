/*
 * Holds a file's shared metadata as an observable object whose setters go through Set. Changes
 * coming from the attribute source are forwarded, so listeners see them as a change of the
 * Attributes property.
 */
using System;
using Veldario.AttributeSource.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
	public class FileCommonInfo : ObservableObject
	{
		private readonly Observer<JsonSerializableAttributeSource> attributes = new Observer<JsonSerializableAttributeSource>();
		private bool isArchived;
		private DateTime? dueDateTime;
		private UserInfo createdBy;
		/// <summary>
		/// Defaults to local time at construction, not UTC.
		/// </summary>
		private DateTime createdAt = DateTime.Now;
		private string identificator = string.Empty;
		private string title = string.Empty;

		public FileCommonInfo()
		{
			// Subscribed in the constructor, so notifications from the Observer holding the
			// attribute source are re-raised as an Attributes change for the object's lifetime.
			attributes.PropertyChanged += OnAttributesChanged;
		}

		private void OnAttributesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			RaisePropertyChanged("Attributes");
		}

		public DateTime CreatedAt
		{
			get { return createdAt; }
			set { Set(ref createdAt, value); }
		}

		public JsonSerializableAttributeSource Attributes
		{
			// Creates an empty attribute source on first read when none is set, storing it in the
			// Observer so later reads return the same instance.
			get { return attributes.Value ?? (attributes.Value = new JsonSerializableAttributeSource()); }
			set { attributes.Value = value; }
		}

		public UserInfo CreatedBy
		{
			get { return createdBy; }
			set { Set(ref createdBy, value); }
		}

		public DateTime? DueDateTime
		{
			get { return dueDateTime; }
			set { Set(ref dueDateTime, value); }
		}

		public string Identificator
		{
			get { return identificator; }
			set { Set(ref identificator, value); }
		}

		public bool IsArchived
		{
			get { return isArchived; }
			set { Set(ref isArchived, value); }
		}

		public string Title
		{
			get { return title; }
			set { Set(ref title, value); }
		}
	}
}
