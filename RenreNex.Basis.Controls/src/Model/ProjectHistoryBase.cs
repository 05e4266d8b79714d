using System;
using System.IO;

using System.Xml;
using System.Xml.Serialization;

namespace Model
{
	/// <summary>
	/// Specified the simulation parameters.
	/// </summary>
	public class ProjectHistoryBase
	{
		/// <summary>
		/// The name of the XML element that holds the parameters.
		/// </summary>
		public const string parameters = "parameters";

		private Theme m_method;
		private Layout2 m_randomness;
		private int m_randomSeed;
		private double m_startTime;
		private double m_stopTime;
		private double m_dt;
		private int m_runCount;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public ProjectHistoryBase()
		{
			// These are virtual getters called from the base constructor. An override runs before
			// the derived constructor body, so it must not rely on fields that the derived
			// constructor sets.
			m_method = defaultMethod;
			m_randomness = defaultRandomness;
			m_randomSeed = defaultRandomSeed;
			m_startTime = defaultStartTime;
			m_stopTime = defaultStopTime;
			m_dt = defaultDt;
			m_runCount = defaultRunCount;
		}

		/// <summary>
		/// Returns the default simulation method.
		/// </summary>
		protected virtual Theme defaultMethod
		{
			get { return Theme.Euler; }
		}

		/// <summary>
		/// Returns the default method of generating random numbers.
		/// </summary>
		protected virtual Layout2 defaultRandomness
		{
			get { return Layout2.Simple; }
		}

		/// <summary>
		/// Returns the default random seed.
		/// </summary>
		protected virtual int defaultRandomSeed
		{
			get { return 0; }
		}

		/// <summary>
		/// Returns the default simulation start time.
		/// </summary>
		protected virtual double defaultStartTime
		{
			get { return 0.0; }
		}

		/// <summary>
		/// Returns the default simulation stop time.
		/// </summary>
		protected virtual double defaultStopTime
		{
			get { return 10.0; }
		}

		/// <summary>
		/// Returns the default integration time step.
		/// </summary>
		protected virtual double defaultDt
		{
			get { return 0.25; }
		}

		/// <summary>
		/// Returns the default count of runs.
		/// </summary>
		protected virtual int defaultRunCount
		{
			get { return 1; }
		}

		/// <summary>
		/// Gets or sets the simulation method.
		/// </summary>
		public Theme method
		{
			get { return m_method; }
			set 
			{
				// Setting the same value raises no events. For double properties, NaN never equals
				// itself, so assigning NaN raises both events every time.
				if (m_method != value) 
				{
					// The Changing event is raised before the field is stored, so its handlers
					// still see the old value. The Changed event comes after the store, so its
					// handlers see the new one.
					AfterObjectChange(EventArgs.Empty);
					m_method = value;
					BeforeObjectChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the method of generating random numbers.
		/// </summary>
		public Layout2 randomness
		{
			get { return m_randomness; }
			set
			{
				if (m_randomness != value)
				{
					AfterEnumChange(EventArgs.Empty);
					m_randomness = value;
					BeforeEnumChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the random seed.
		/// </summary>
		public int randomSeed
		{
			get { return m_randomSeed; }
			set 
			{
				if (m_randomSeed != value) 
				{
					onRandomSeedChanging(EventArgs.Empty);
					m_randomSeed = value;
					onRandomSeedChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the simulation start time.
		/// </summary>
		public double startTime
		{
			get { return m_startTime; }
			set 
			{
				if (m_startTime != value) 
				{
					AfterLeftChange(EventArgs.Empty);
					m_startTime = value;
					BeforeLeftChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the simulation stop time.
		/// </summary>
		public double stopTime
		{
			get { return m_stopTime; }
			set 
			{
				if (m_stopTime != value) 
				{
					AfterTopChange(EventArgs.Empty);
					m_stopTime = value;
					BeforeTopChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of integration time step.
		/// </summary>
		public double dt
		{
			get { return m_dt; }
			set 
			{
				if (m_dt != value) 
				{
					AfterWidthChange(EventArgs.Empty);
					m_dt = value;
					BeforeWidthChange(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets or sets the count of runs.
		/// </summary>
		/// <remarks>This parameter is ignored in the single simulation mode.</remarks>
		public int runCount
		{
			get { return m_runCount; }
			set 
			{
				if (m_runCount != value) 
				{
					AfterWeightChange(EventArgs.Empty);
					m_runCount = value;
					BeforeWeightChange(EventArgs.Empty);
				}
			}
		}

		public Theme GetTheme()
		{
			return method;
		}

		public void SetTheme(Theme value)
		{
			method = value;
		}

		public Layout2 GetLayout()
		{
			return randomness;
		}

		public void SetLayout(Layout2 value)
		{
			randomness = value;
		}

		public double GetLeft()
		{
			return startTime;
		}

		public void SetLeft(double value)
		{
			startTime = value;
		}

		public double GetTop()
		{
			return stopTime;
		}

		public void SetTop(double value)
		{
			stopTime = value;
		}

		public double GetWidth()
		{
			return dt;
		}

		public void SetWidth(double value)
		{
			dt = value;
		}

		public int GetWeight()
		{
			return runCount;
		}

		public void SetWeight(int value)
		{
			runCount = value;
		}

		/// <summary>
		/// Occurs before the Method property is changing.
		/// </summary>
		public event EventHandler MethodChanging;

		/// <summary>
		/// Occurs when the Method property has changed.
		/// </summary>
		public event EventHandler MethodChanged;

		/// <summary>
		/// Occurs before the Randomness property is changing.
		/// </summary>
		public event EventHandler RandomnessChanging;

		/// <summary>
		/// Occurs when the Randomness property has changed.
		/// </summary>
		public event EventHandler RandomnessChanged;

		/// <summary>
		/// Occurs before the RandomSeed property is changing.
		/// </summary>
		public event EventHandler RandomSeedChanging;

		/// <summary>
		/// Occurs when the RandomSeed property has changed.
		/// </summary>
		public event EventHandler RandomSeedChanged;

		/// <summary>
		/// Occurs before the StartTime property is changing.
		/// </summary>
		public event EventHandler StartTimeChanging;

		/// <summary>
		/// Occurs when the StartTime property has changed.
		/// </summary>
		public event EventHandler StartTimeChanged;

		/// <summary>
		/// Occurs before the StopTime property is changing.
		/// </summary>
		public event EventHandler StopTimeChanging;

		/// <summary>
		/// Occurs when the StopTime property has changed.
		/// </summary>
		public event EventHandler StopTimeChanged;

		/// <summary>
		/// Occurs before the Dt property is changing.
		/// </summary>
		public event EventHandler DtChanging;

		/// <summary>
		/// Occurs when the Dt property has changed.
		/// </summary>
		public event EventHandler DtChanged;

		/// <summary>
		/// Occurs before the RunCount property is changing.
		/// </summary>
		public event EventHandler RunCountChanging;

		/// <summary>
		/// Occurs when the RunCount property has changed.
		/// </summary>
		public event EventHandler RunCountChanged;

		/// <summary>
		/// Raises the MethodChanging event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void AfterObjectChange(EventArgs e) 
		{
			if (MethodChanging != null) 
			{
				MethodChanging(this, e);
			}
		}

		/// <summary>
		/// Raises the MethodChanged event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void BeforeObjectChange(EventArgs e) 
		{
			if (MethodChanged != null) 
			{
				MethodChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the RandomnessChanging event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void AfterEnumChange(EventArgs e)
		{
			if (RandomnessChanging != null)
			{
				RandomnessChanging(this, e);
			}
		}

		/// <summary> 
		/// Raises the RandomnessChanged event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void BeforeEnumChange(EventArgs e)
		{
			if (RandomnessChanged != null)
			{
				RandomnessChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the RandomSeedChanging event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void onRandomSeedChanging(EventArgs e)
		{
			if (RandomSeedChanging != null)
			{
				RandomSeedChanging(this, e);
			}
		}

		/// <summary> 
		/// Raises the RandomSeedChanged event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void onRandomSeedChanged(EventArgs e)
		{
			if (RandomSeedChanged != null)
			{
				RandomSeedChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the StartTimeChanging event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void AfterLeftChange(EventArgs e) 
		{
			if (StartTimeChanging != null) 
			{
				StartTimeChanging(this, e);
			}
		}

		/// <summary>
		/// Raises the StartTimeChanged event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void BeforeLeftChange(EventArgs e)
		{
			if (StartTimeChanged != null) 
			{
				StartTimeChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the StopTimeChanging event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void AfterTopChange(EventArgs e) 
		{
			if (StopTimeChanging != null) 
			{
				StopTimeChanging(this, e);
			}
		}

		/// <summary> 
		/// Raises the StopTimeChanged event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void BeforeTopChange(EventArgs e)
		{
			if (StopTimeChanged != null) 
			{
				StopTimeChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the DtChanging event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void AfterWidthChange(EventArgs e) 
		{
			if (DtChanging != null) 
			{
				DtChanging(this, e);
			}
		}

		/// <summary>
		/// Raises the DtChanged event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void BeforeWidthChange(EventArgs e) 
		{
			if (DtChanged != null) 
			{
				DtChanged(this, e);
			}
		}

		/// <summary>
		/// Raises the RunCountChanging event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void AfterWeightChange(EventArgs e) 
		{
			if (RunCountChanging != null) 
			{
				RunCountChanging(this, e);
			}
		}

		/// <summary>
		/// Raises the RunCountChanged event.
		/// </summary>
		/// <param name="e">The event argument.</param>
		protected virtual void BeforeWeightChange(EventArgs e) 
		{
			if (RunCountChanged != null) 
			{
				RunCountChanged(this, e);
			}
		}

		/// <summary>
		/// Called at the start of resetting the parameters.
		/// </summary>
		protected virtual void AfterReset(EventArgs e)
		{
		}

		/// <summary>
		/// Called at the end of resetting the parameters.
		/// </summary>
		protected virtual void BeforeReset(EventArgs e)
		{
		}

		/// <summary>
		/// Resets the parameters to their default values.
		/// </summary>
		public void update()
		{
			// The reset goes through the property setters, so each value that actually changes
			// raises its own Changing and Changed pair between the two reset hooks. Values already
			// at their default raise nothing.
			AfterReset(EventArgs.Empty);

			method = defaultMethod;
			randomness = defaultRandomness;
			randomSeed = defaultRandomSeed;
			startTime = defaultStartTime;
			stopTime = defaultStopTime;
			dt = defaultDt;
			runCount = defaultRunCount;

			BeforeReset(EventArgs.Empty);
		}

		/// <summary>
		/// Writes its parameters to the specifed text writer.
		/// </summary>
		public void writeText(TextWriter writer)
		{
			writer.Write("starttime = ");
			// The invariant culture keeps '.' as the decimal separator whatever the locale, so
			// 0.25 is written as "0.25" and not as "0,25".
			writer.Write(Convert.ToString(m_startTime, System.Globalization.NumberFormatInfo.InvariantInfo));
			writer.WriteLine(";");

			writer.Write("stoptime = ");
			writer.Write(Convert.ToString(m_stopTime, System.Globalization.NumberFormatInfo.InvariantInfo));
			writer.WriteLine(";");

			writer.Write("dt = ");
			writer.Write(Convert.ToString(m_dt, System.Globalization.NumberFormatInfo.InvariantInfo));
			writer.WriteLine(";");

			// Only the four time and run values are written. The method, randomness and seed are
			// not part of the text form.
			writer.Write("runCount = ");
			writer.Write(Convert.ToString(m_runCount, System.Globalization.NumberFormatInfo.InvariantInfo));
			writer.WriteLine(";");
		}

		/// <summary>
		/// Writes this parameters to the specified XML writer.
		/// </summary>
		public void writeXml(XmlWriter writer)
		{
			// Only values that differ from their defaults are written. If every value is at its
			// default, no parameters element is written at all.
			bool methodChanged = (method != defaultMethod);
			bool randomnessChanged = (randomness != defaultRandomness);
			bool randomSeedChanged = (randomSeed != defaultRandomSeed);
			bool startTimeChanged = (startTime != defaultStartTime);
			bool stopTimeChanged = (stopTime != defaultStopTime);
			bool dtChanged = (dt != defaultDt);
			bool runCountChanged = (runCount != defaultRunCount);

			if (methodChanged || randomnessChanged || randomSeedChanged || startTimeChanged ||
				stopTimeChanged || dtChanged || runCountChanged)
			{
				// These element names must match the ones readXml looks for.
				writer.WriteStartElement(parameters);
				if (methodChanged) writer.WriteElementString("method", SolverMethodConverter.FormatLabel(method));
				if (randomnessChanged) writer.WriteElementString("randomness", SimulationRandomnessDescriptor.toString(randomness));
				if (randomSeedChanged) writer.WriteElementString("random-seed", XmlConvert.ToString(randomSeed));
				if (startTimeChanged) writer.WriteElementString("start-time", XmlConvert.ToString(startTime));
				if (stopTimeChanged) writer.WriteElementString("stop-time", XmlConvert.ToString(stopTime));
				if (dtChanged) writer.WriteElementString("dt", XmlConvert.ToString(dt));
				if (runCountChanged) writer.WriteElementString("run-count", XmlConvert.ToString(runCount));
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads the parameters from the specified XML reader.
		/// </summary>
		public bool readXml(XmlReader reader)
		{
			// If the element is absent, this returns false and leaves every field as it was.
			if (reader.IsStartElement(parameters))
			{
				bool methodLoaded = false,
					randomnessLoaded = false,
					randomSeedLoaded = false,
					startTimeLoaded = false,
					stopTimeLoaded = false,
					dtLoaded = false,
					runCountLoaded = false;

				// An empty parameters element loads nothing, so every value falls back to its
				// default below.
				if (!reader.IsEmptyElement)
				{
					int parametersDepth = reader.Depth;
					// The loop ends once the reader leaves the parameters subtree.
					while (reader.Read() && 
						reader.Depth > parametersDepth)
					{
						// reading parameters with their natural order
						
						if (reader.Depth == 1 + parametersDepth) 
						{
							// Only the first element of each name is used; later duplicates are
							// ignored.
							if (!methodLoaded && reader.IsStartElement("method"))
							{
								// A parse failure throws and leaves the earlier fields already
								// overwritten. XmlConvert throws on bad or overflowing numbers,
								// and the converters throw on unknown labels.
								m_method = SolverMethodConverter.ParseLabel(reader.ReadString());
								methodLoaded = true;
							}

							if (!randomnessLoaded && reader.IsStartElement("randomness"))
							{
								m_randomness = SimulationRandomnessDescriptor.fromString(reader.ReadString());
								randomnessLoaded = true;
							}

							if (!randomSeedLoaded && reader.IsStartElement("random-seed"))
							{
								m_randomSeed = XmlConvert.ToInt32(reader.ReadString());
								randomSeedLoaded = true;
							}

							if (!startTimeLoaded && reader.IsStartElement("start-time"))
							{
								m_startTime = XmlConvert.ToDouble(reader.ReadString());
								startTimeLoaded = true;
							}

							if (!stopTimeLoaded && reader.IsStartElement("stop-time"))
							{
								m_stopTime = XmlConvert.ToDouble(reader.ReadString());
								stopTimeLoaded = true;
							}

							if (!dtLoaded && reader.IsStartElement("dt"))
							{
								m_dt = XmlConvert.ToDouble(reader.ReadString());
								dtLoaded = true;
							}

							if (!runCountLoaded && reader.IsStartElement("run-count"))
							{
								m_runCount = XmlConvert.ToInt32(reader.ReadString());
								runCountLoaded = true;
							}
						}
					}
				}

				// The fields are assigned directly, so loading raises no change events. A missing
				// element resets its value to the default instead of keeping the current one.
				if (!methodLoaded) { m_method = defaultMethod; }
				if (!randomnessLoaded) { m_randomness = defaultRandomness; }
				if (!randomSeedLoaded) { m_randomSeed = defaultRandomSeed; }
				if (!startTimeLoaded) { m_startTime = defaultStartTime; }
				if (!stopTimeLoaded) { m_stopTime = defaultStopTime; }
				if (!dtLoaded) { m_dt = defaultDt; }
				if (!runCountLoaded) { m_runCount = defaultRunCount; }

				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
