using System;

namespace Modifications
{
	/// <summary>
	/// The host of the recorded changes of one target. While one of its records writes to the
	/// target, isApplying is raised, so the write is not recorded again.
	/// </summary>
	public abstract class HostBase
	{
		internal bool isApplying;
		private readonly HostTarget target = new HostTarget();

		public HostTarget GetTarget()
		{
			return target;
		}

		/// <summary>
		/// Whether a record of the host is writing to the target.
		/// </summary>
		public bool IsApplying
		{
			get { return isApplying; }
		}
	}

	/// <summary>
	/// The values of a target that the records of a host write: its value, text, reference,
	/// alternate value, offset and state. Each write raises Changed.
	/// </summary>
	public class HostTarget
	{
		private object value;
		private string text;
		private string reference;
		private object alternateValue;
		private int offset;
		private bool state;

		public event EventHandler Changed;

		public object GetValue()
		{
			return value;
		}

		public void SetValue(object value)
		{
			this.value = value;
			OnChanged();
		}

		public string GetText()
		{
			return text;
		}

		public void SetText(string value)
		{
			text = value;
			OnChanged();
		}

		public string GetReference()
		{
			return reference;
		}

		public void SetReference(string value)
		{
			reference = value;
			OnChanged();
		}

		public void SetAlternateValue(object value)
		{
			alternateValue = value;
			OnChanged();
		}

		public int GetOffset()
		{
			return offset;
		}

		public void SetOffset(int value)
		{
			offset = value;
			OnChanged();
		}

		public bool GetState()
		{
			return state;
		}

		public void SetState(bool value)
		{
			state = value;
			OnChanged();
		}

		private void OnChanged()
		{
			if (Changed != null)
			{
				Changed(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// The geometry of a shape: its path data. Two geometries with the same data are equal.
	/// </summary>
	public sealed class ShapeGeometry
	{
		private readonly string data;

		public ShapeGeometry(string data)
		{
			this.data = data;
		}

		public string Data
		{
			get { return data; }
		}

		public override bool Equals(object obj)
		{
			ShapeGeometry other = obj as ShapeGeometry;
			return other != null && string.Equals(data, other.data);
		}

		public override int GetHashCode()
		{
			return data == null ? 0 : data.GetHashCode();
		}
	}

	/// <summary>
	/// A value that holds a geometry and is copied when it is handed on.
	/// </summary>
	public class GeometryValue
	{
		private readonly ShapeGeometry geometry;

		public GeometryValue(ShapeGeometry geometry)
		{
			this.geometry = geometry;
		}

		public ShapeGeometry GetGeometry()
		{
			return geometry;
		}

		public GeometryValue Clone()
		{
			return new GeometryValue(geometry);
		}
	}
}
