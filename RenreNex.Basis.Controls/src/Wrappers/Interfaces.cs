using App.Adapters;
using App.Core;
using Core;
using Hosting;
using Nodes;

namespace Wrappers
{
	/// <summary>
	/// Represents a notification target with bounds.
	/// </summary>
	public interface IContextSource : INotifyTarget
	{
		/// <summary>
		/// Bounds of the target, used by diagram controls for geometric lookups.
		/// </summary>
		RectangleD GetBounds();
	}

	/// <summary>
	/// Represents a notification handle that provides geometric data.
	/// </summary>
	public interface IContextProvider : INotifyHandle
	{
		/// <summary>
		/// The mode selects what kind of notification this handle produces.
		/// </summary>
		NotifyKind GetMode();

		void SetMode(NotifyKind mode);

		PointD GetPoint();

		/// <summary>
		/// Tolerance is read through this method and written through SetTolerance.
		/// </summary>
		double Tolerance();

		void SetTolerance(double value);

		/// <summary>
		/// Tangent and normal describe direction at the point returned by GetPoint.
		/// </summary>
		PointD GetTangent();

		PointD GetNormal();
	}

	/// <summary>
	/// Represents a node source that exposes its records.
	/// </summary>
	public interface IBindingSource : INodeSource, IStorageProvider
	{
		IRecordList GetRecords();
	}

	/// <summary>
	/// Represents a notification target with bounds.
	/// </summary>
	public interface IContextOwner : INotifyTarget
	{
		RectangleD GetBounds();
	}

	/// <summary>
	/// Represents a column that raises group open and close notifications.
	/// </summary>
	public interface IBindingSink : IColumnInfo
	{
		/// <summary>
		/// Open and close handlers are registered in pairs and fire as groups expand and collapse.
		/// </summary>
		void AddGroupOpenedHandler(CollapseHandler handler);

		void RemoveGroupOpenedHandler(CollapseHandler handler);

		void AddGroupClosedHandler(CollapseHandler handler);

		void RemoveGroupClosedHandler(CollapseHandler handler);
	}
}
