using System;

namespace Hosting
{
	// Items of this type are immutable copies of the corresponding objects
	public class PolylineData
	{
		// create a new instance
		public PolylineData
			(int pCount, 
			double[] pData,
			double[] mData,
			bool isClosed,
			double tension,
			double offset)
		{
			pCount_ = pCount;
			pData_ = pData;
			mData_ = mData;
			isClosed_ = isClosed;
			tension_ = tension;
			offset_ = offset;
		}

		// count of points
		public int Count
		{
			get { return this.pCount_; }
		}

		// array of X-points
		public double[] XValues
		{
			get { return this.pData_; }
		}

		// array of Y-points
		public double[] YValues
		{
			get { return this.mData_; }
		}

		// whether the line is closed
		public bool IsClosed
		{
			get { return this.isClosed_; }
		}

		// the tension
		public double Tension
		{
			get { return this.tension_; }
		}

		// the offset
		public double Offset
		{
			get { return this.offset_; }
		}

		public override int GetHashCode()
		{
			// The hash uses the contents of the first Count points, matching what Equals compares.
			unchecked
			{
				int hash = pCount_;
				for (int i = 0; i < pCount_; i++)
				{
					hash = hash * 31 + (pData_[i] + 0.0).GetHashCode();
					hash = hash * 31 + (mData_[i] + 0.0).GetHashCode();
				}
				return hash;
			}
		}

		public override bool Equals(object obj)
		{
			PolylineData c2 = obj as PolylineData;
			if (c2 == null) 
			{
				return false;
			}
			if (c2.pCount_ != pCount_)
			{
				return false;
			} 
			else 
			{
				// Only the first Count points are compared; entries past Count in either array are
				// ignored.
				for (int i = 0; i < pCount_; i++) 
				{
					if (c2.pData_[i] != pData_[i])
					{
						return false;
					}
					if (c2.mData_[i] != mData_[i])
					{
						return false;
					}
				}
			}
			if (c2.isClosed_ != isClosed_)
			{
				return false;
			}
			if (c2.tension_ != tension_)
			{
				return false;
			}
			if (c2.offset_ != offset_)
			{
				return false;
			} 
			else 
			{
				return true;
			}
		}

		public static bool operator !=(PolylineData x, PolylineData y)
		{
			// Object.Equals handles nulls on either side before calling the Equals override, so
			// comparing with null never throws.
			return !Object.Equals(x, y);
		}

		public static bool operator ==(PolylineData x, PolylineData y)
		{
			return Object.Equals(x, y);
		}

		// the count of points
		private int pCount_;
		// the array of X-points
		private double[] pData_;
		// the array of Y-points
		private double[] mData_;
		// whether the line is closed
		private bool isClosed_;
		// the tension
		private double tension_;
		// the offset
		private double offset_;
	}
}
