/*
 * Describes a status by key, sort order, display text and characteristic, with four predefined
 * instances whose orders run 0, 10, 20, 30. Equality and hashing use Key alone, both in the
 * overrides and in the IEqualityComparer methods, and IsClosed and InProgress derive from
 * Characteristic.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
	[Serializable]
	public class StatusItem: IEqualityComparer<StatusItem>
	{
		private int order;
		private string key;
		private string description;

		protected bool Equals(StatusItem other)
		{
			return string.Equals(Key, other.Key);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Requires the exact same runtime type, so a subclass instance never equals a
			// StatusItem with the same key.
			if (obj.GetType() != GetType()) return false;
			return Equals((StatusItem)obj);
		}

		public override int GetHashCode()
		{
			// A null Key hashes to 0, matching Equals, which treats two null keys as equal.
			return (Key != null ? Key.GetHashCode() : 0);
		}

		public static bool operator ==(StatusItem left, StatusItem right)
		{
			// object.Equals handles null on either side before calling the Equals override.
			return object.Equals(left, right);
		}

		public static bool operator !=(StatusItem left, StatusItem right)
		{
			return !object.Equals(left, right);
		}

		public static readonly StatusItem Opened = new StatusItem
		{
			Order = 0,
			Description = "Открыта",
			Key = "Opened",
			Characteristic = StatusCharacteristic.Unset
		};

		public static readonly StatusItem InWork = new StatusItem
		{
			Order = 10,
			Description = "В работе",
			Key = "InWork",
			Characteristic = StatusCharacteristic.IntermediateStateInProgress,
		};

		public static readonly StatusItem Completed = new StatusItem
		{
			Order = 20,
			Description = "Выполнено",
			Key = "Completed",
			Characteristic = StatusCharacteristic.FinalStateCompleted,
		};

		public static readonly StatusItem Canceled = new StatusItem
		{
			Order = 30,
			Description = "Отменено",
			Key = "Canceled",
			Characteristic = StatusCharacteristic.FinalStateCanceled,
		};

		public int Order
		{
			get { return order; }
			set { order = value; }
		}

		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		private StatusCharacteristic characteristic = StatusCharacteristic.Unset;

		public StatusCharacteristic Characteristic
		{
			get { return characteristic; }
			set { characteristic = value; }
		}

		/// <summary>
		/// Derived from Characteristic and ignored by JSON, so only the stored characteristic is
		/// serialized.
		/// </summary>
		[JsonIgnore]
		public bool IsClosed
		{
			get
			{
				return Characteristic == StatusCharacteristic.FinalStateCompleted ||
				       Characteristic == StatusCharacteristic.FinalStateCanceled;
			}
		}

		[JsonIgnore]
		public bool InProgress
		{
			get { return Characteristic == StatusCharacteristic.IntermediateStateInProgress; }
		}

		public bool Equals(StatusItem x, StatusItem y)
		{
			// Unlike the overrides, these comparer methods expect non-null arguments, and
			// GetHashCode also needs a non-null Key.
			return x.Key == y.Key;
		}

		public int GetHashCode(StatusItem obj)
		{
			return obj.Key.GetHashCode();
		}

		/// <summary>
		/// Falls back from Description to Key to the characteristic name; for example an item with
		/// only Key set returns that Key.
		/// </summary>
		public override string ToString()
		{
			if(!string.IsNullOrEmpty(Description))
				return Description;
			if (!string.IsNullOrEmpty(Key))
				return Key;
			return Characteristic.ToString();
		}
	}
}
