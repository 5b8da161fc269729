/*
 * Wraps a tracked-target record as a navigation object, giving typed properties over its fields, a
 * local position, local creation and modification times, and text renderings. Constructors build
 * the record from raw bytes or from an existing record, stamp a creation time and a fresh Guid,
 * then store the record through Copy. The labelled ToString overload and the pipe-separated
 * DetailValuesToString both use AppendTargetDetails, which picks relative or true fields from the
 * vector reference and the motion mode. Equality and hashing rest only on the server target id.
 */
using System;
using System.Text;

using Torrimex.Navsuite.EventMediatorPublishableEvents;

using Torrimex.Navsuite.RadarServer;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.Geo;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Navsuite.Common.DateTimeProvider;
using ExceptionManagement = Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Navsuite.SharedLocalModules
{
	/// <summary>
	/// Implements a target.
	/// </summary>
	[Serializable()]
	public class Target : NavObject
	{
		#region Member Variables

		/// <summary>
		/// The single store for the target's server fields. ServerID, Number, Type, StateType and
		/// AcquireType all read and write it, and Copy replaces it whole.
		/// </summary>
		private TrackedTarget _TrackedTargetStruct;
		#endregion

		#region Helper methods

		/// <summary>
		/// Builds a string of the tartet's details.
		/// </summary>
		/// <param name="vref">Vector Ref</param>
		private void AppendTargetDetails(StringBuilder sb, bool nameAndValue, MotionEnum motion, VectorRefEnum vref)
		{
			// Any exception is published and swallowed, so the caller gets no error and keeps
			// whatever was appended before the failure.
			try
			{
				// A null builder appends nothing.
				if (sb != null)
				{
					//Note: Alignment of units is managed by NauticalFormatProvider.

					NauticalFormatProvider fp = NauticalFormatProvider.Instance;

					// Only the three listed vector references append anything; any other value
					// leaves sb unchanged.
					switch (vref)
					{
						// The relative reference uses RelDistance, RelBearing, RelSpeed and
						// RelCourse, and writes bearing and course in the relative bearing format
						// followed by a literal R. CPA and TCPA are written the same way in every
						// branch.
						case VectorRefEnum.RelVectRef:
							// The labelled form pads each label left-aligned to 10 characters and
							// ends each value with a line break. The other form writes bare
							// values, each followed by a pipe, so six fields end with a trailing
							// pipe.
							if (nameAndValue)
							{
								// The label is written in its own call because the value's format
								// string comes from DistFmt, which is given the distance. The code
								// appends {1} to that string for the line break.
								sb.AppendFormat("{0,-10}", LT.Get("Range"));
								sb.AppendFormat(fp,       NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.RelDistance) + "{1}", _TrackedTargetStruct.RelDistance, Environment.NewLine);
								// Bearing, speed and course are divided by 10 before formatting,
								// while distance and CPA are passed as stored.
								sb.AppendFormat(fp, "{0,-10}{1:ns.BearingRel.+u[000]}R{2}", LT.Get("Bearing"), _TrackedTargetStruct.RelBearing / 10, Environment.NewLine);
								sb.AppendFormat(fp, "{0,-10}{1:ns.Speed.+u}{2}", LT.Get("Speed"), _TrackedTargetStruct.RelSpeed / 10, Environment.NewLine);
								sb.AppendFormat(fp, "{0,-10}{1:ns.BearingRel.+u[000]}R{2}", LT.Get("Course"), _TrackedTargetStruct.RelCourse / 10, Environment.NewLine);
								sb.AppendFormat("{0,-10}", LT.Get("CPA"));
								sb.AppendFormat(fp,       NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.CPA) + "{1}", _TrackedTargetStruct.CPA, Environment.NewLine);
								// TCPA takes no custom format and is followed by " s".
								sb.AppendFormat(fp, "{0,-10}{1} s{2}", LT.Get("TCPA"), _TrackedTargetStruct.TCPA, Environment.NewLine);

							}
							else
							{
								sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.RelDistance) + "{1}", _TrackedTargetStruct.RelDistance, "|");
								sb.AppendFormat(fp, "{0:ns.BearingRel.+u[000]}R{1}", _TrackedTargetStruct.RelBearing / 10, "|");
								sb.AppendFormat(fp, "{0:ns.Speed.+u}{1}", _TrackedTargetStruct.RelSpeed / 10, "|");
								sb.AppendFormat(fp, "{0:ns.BearingRel.+u[000]}R{1}", _TrackedTargetStruct.RelCourse / 10, "|");
								sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.CPA) + "{1}", _TrackedTargetStruct.CPA, "|");
								sb.AppendFormat(fp, "{0} s{1}", _TrackedTargetStruct.TCPA, "|");
							}

							break;

						// The true reference uses the True fields with the Bearing.Var format and
						// no R suffix.
						case VectorRefEnum.TrueVectRef:
							if (nameAndValue)
							{
								sb.AppendFormat("{0,-10}", LT.Get("Range"));
								sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.TrueDistance) + "{1}", _TrackedTargetStruct.TrueDistance, Environment.NewLine);
								sb.AppendFormat(fp, "{0,-10}{1:ns.Bearing.Var+u[000]}{2}", LT.Get("Bearing"), _TrackedTargetStruct.TrueBearing / 10, Environment.NewLine);
								sb.AppendFormat(fp, "{0,-10}{1:ns.Speed.+u}{2}", LT.Get("Speed"), _TrackedTargetStruct.TrueSpeed / 10, Environment.NewLine);
								sb.AppendFormat(fp, "{0,-10}{1:ns.Bearing.Var+u[000]}{2}", LT.Get("Course"), _TrackedTargetStruct.TrueCourse / 10, Environment.NewLine);
								sb.AppendFormat("{0,-10}", LT.Get("CPA"));
								sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.CPA) + "{1}", _TrackedTargetStruct.CPA, Environment.NewLine);
								sb.AppendFormat(fp, "{0,-10}{1} s{2}", LT.Get("TCPA"), _TrackedTargetStruct.TCPA, Environment.NewLine);
							}
							else
							{
								sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.TrueDistance) + "{1}", _TrackedTargetStruct.TrueDistance, "|");
								sb.AppendFormat(fp, "{0:ns.Bearing.Var+u[000]}{1}", _TrackedTargetStruct.TrueBearing / 10, "|");
								sb.AppendFormat(fp, "{0:ns.Speed.+u}{1}", _TrackedTargetStruct.TrueSpeed / 10, "|");
								sb.AppendFormat(fp, "{0:ns.Bearing.Var+u[000]}{1}", _TrackedTargetStruct.TrueCourse / 10, "|");
								sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.CPA) + "{1}", _TrackedTargetStruct.CPA, "|");
								sb.AppendFormat(fp, "{0} s{1}", _TrackedTargetStruct.TCPA, "|");
							}

							break;

						// The radar reference chooses by motion. Stabilised shows relative values
						// and any other motion shows true values, each in the same layout as the
						// matching case above.
						case VectorRefEnum.RadVectRef:
							if (motion == MotionEnum.Stabilised)
							{
								if (nameAndValue)
								{
									sb.AppendFormat("{0,-10}", LT.Get("Range"));
									sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.RelDistance) + "{1}", _TrackedTargetStruct.RelDistance, Environment.NewLine);
									sb.AppendFormat(fp, "{0,-10}{1:ns.BearingRel.+u[000]}R{2}", LT.Get("Bearing"), _TrackedTargetStruct.RelBearing / 10, Environment.NewLine);
									sb.AppendFormat(fp, "{0,-10}{1:ns.Speed.+u}{2}", LT.Get("Speed"), _TrackedTargetStruct.RelSpeed / 10, Environment.NewLine);
									sb.AppendFormat(fp, "{0,-10}{1:ns.BearingRel.+u[000]}R{2}", LT.Get("Course"), _TrackedTargetStruct.RelCourse / 10, Environment.NewLine);
									sb.AppendFormat("{0,-10}", LT.Get("CPA"));
									sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.CPA) + "{1}", _TrackedTargetStruct.CPA, Environment.NewLine);
									sb.AppendFormat(fp, "{0,-10}{1} s{2}", LT.Get("TCPA"), _TrackedTargetStruct.TCPA, Environment.NewLine);
								}
								else
								{
									sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.RelDistance) + "{1}", _TrackedTargetStruct.RelDistance, "|");
									sb.AppendFormat(fp, "{0:ns.BearingRel.+u[000]}R{1}", _TrackedTargetStruct.RelBearing / 10, "|");
									sb.AppendFormat(fp, "{0:ns.Speed.+u}{1}", _TrackedTargetStruct.RelSpeed / 10, "|");
									sb.AppendFormat(fp, "{0:ns.BearingRel.+u[000]}R{1}", _TrackedTargetStruct.RelCourse / 10, "|");
									sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.CPA) + "{1}", _TrackedTargetStruct.CPA, "|");
									sb.AppendFormat(fp, "{0} s{1}", _TrackedTargetStruct.TCPA, "|");
								}
							}
							else
							{
								if (nameAndValue)
								{
									sb.AppendFormat("{0,-10}", LT.Get("Range"));
									sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.TrueDistance) + "{1}", _TrackedTargetStruct.TrueDistance, Environment.NewLine);
									sb.AppendFormat(fp, "{0,-10}{1:ns.Bearing.Var+u[000]}{2}", LT.Get("Bearing"), _TrackedTargetStruct.TrueBearing / 10, Environment.NewLine);
									sb.AppendFormat(fp, "{0,-10}{1:ns.Speed.+u}{2}", LT.Get("Speed"), _TrackedTargetStruct.TrueSpeed / 10, Environment.NewLine);
									sb.AppendFormat(fp, "{0,-10}{1:ns.Bearing.Var+u[000]}{2}", LT.Get("Course"), _TrackedTargetStruct.TrueCourse / 10, Environment.NewLine);
									sb.AppendFormat("{0,-10}", LT.Get("CPA"));
									sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.CPA) + "{1}", _TrackedTargetStruct.CPA, Environment.NewLine);
									sb.AppendFormat(fp, "{0,-10}{1} s{2}", LT.Get("TCPA"), _TrackedTargetStruct.TCPA, Environment.NewLine);
								}
								else
								{
									sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.TrueDistance) + "{1}", _TrackedTargetStruct.TrueDistance, "|");
									sb.AppendFormat(fp, "{0:ns.Bearing.Var+u[000]}{1}", _TrackedTargetStruct.TrueBearing / 10, "|");
									sb.AppendFormat(fp, "{0:ns.Speed.+u}{1}", _TrackedTargetStruct.TrueSpeed / 10, "|");
									sb.AppendFormat(fp, "{0:ns.Bearing.Var+u[000]}{1}", _TrackedTargetStruct.TrueCourse / 10, "|");
									sb.AppendFormat(fp, NauticalFormatProvider.DistFmt((double)_TrackedTargetStruct.CPA) + "{1}", _TrackedTargetStruct.CPA, "|");
									sb.AppendFormat(fp, "{0} s{1}", _TrackedTargetStruct.TCPA, "|");
								}
							}
							break;
					}
				}

			}
			catch (Exception ex)
			{
				ExceptionManagement.ExceptionManager.Publish(ex);
			}
		}


		#endregion

		#region Other Public Methods

		/// <summary>
		/// Returns a formatted set of detail values, seperated by the pipe character.
		/// </summary>
		/// <param name="motion">Stabilised or Unstabilised</param>
		/// <param name="vref">Vector Ref</param>
		/// <returns>serverId|state|distance|bearing|speed|course|cpa|tcpa|</returns>
		public string DetailValuesToString(MotionEnum motion, VectorRefEnum vref)
		{
			// Writes serverId|state| first, then appends the pipe-separated details. For example,
			// server id 7 gives "7|", then the state name and a pipe, then range, bearing, speed,
			// course, CPA and TCPA, each ending in a pipe.
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("{0}{1}", _TrackedTargetStruct.ServerTargetId, "|");

			// "G" yields the enum member name, or the number when the low byte of StatusType
			// matches no member.
			sb.AppendFormat("{0}{1}", StateType.ToString("G"), "|");

			AppendTargetDetails(sb, false, motion, vref);

			return sb.ToString();
		}

		/// <summary>
		/// Shows only the ID line; the motion-aware overload adds the detail lines.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("{0,-10}{1,-10}{2}", LT.Get("ID"), _TrackedTargetStruct.ServerTargetId, Environment.NewLine);

			return sb.ToString();
		}

		public string ToString(MotionEnum motion, VectorRefEnum vref)
		{
			StringBuilder sb = new StringBuilder();

			// The ID label and its value are each padded to 10 characters before the line break,
			// and the labelled details follow.
			sb.AppendFormat("{0,-10}{1,-10}{2}", LT.Get("ID"), _TrackedTargetStruct.ServerTargetId, Environment.NewLine);

			AppendTargetDetails(sb, true, motion, vref);

			return sb.ToString();
		}


		/// <summary>
		/// Replaces the stored record and leaves the creation time, Guid and position as they are.
		/// An exception from the assignment is published rather than thrown.
		/// </summary>
		public void Copy(TrackedTarget tt)
		{
			try
			{
				_TrackedTargetStruct = tt;
			}
			catch (Exception ex)
			{
				ExceptionManagement.ExceptionManager.Publish(ex);
			}
		}

		#endregion

		#region Public Properties

		public int ServerID
		{
			get { return _TrackedTargetStruct.ServerTargetId; }
			// This value is what Equals and GetHashCode use, so changing it while the target sits
			// in a hashed collection changes its hash.
			set { _TrackedTargetStruct.ServerTargetId = value; }
		}


		public TrackedTarget TargetStruct
		{
			get { return _TrackedTargetStruct; }
		}


		/// <summary>
		/// The NavObject Position. Since the Target information does not has lat lon information in
		/// the Tracked Target Structure, therefore we introduce a variable Position.
		/// </summary>
		public override GlobePoint Position
		{
			get { return _Position; }
			// Every position set stamps TimeModified with the current UTC time from NSDateTime.
			set
			{
				_Position = value;
				_TimeModified = NSDateTime.Instance.UtcNow;
			}
		}


		public override DateTime TimeModified
		{
			get
			{
				//Since we do not have from server so we need to set it to our local system
				// The Modified time is set when the position is set to the valid values.
				// since the update of the target object will always involves a change in position
				// therefore a change in time modified too
				return _TimeModified;
			}
		}

		/// <summary>
		/// Set only in the constructors.
		/// </summary>
		public DateTime TimeCreated
		{
			get
			{
				//Since we do not have from server so we need to set it to our local system
				// The Creation time is only set once when the object is just being created. 
				return _TimeCreated;
			}
		}


		/// <summary>
		/// Generated locally in the constructors and unrelated to equality, which compares
		/// ServerID.
		/// </summary>
		public Guid ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		public int Number
		{
			get { return _TrackedTargetStruct.TargetId; }
			set { _TrackedTargetStruct.TargetId = value; }
		}


		/// <summary>
		/// The cast is unchecked, so a stored number with no matching member yields an unnamed enum
		/// value.
		/// </summary>
		public TargetTypeEnum Type
		{
			get { return (TargetTypeEnum)_TrackedTargetStruct.TargetType; }
			set { _TrackedTargetStruct.TargetType = (int)value; }
		}


		public virtual TargetEnum StateType
		{
			// The stored int is cut to its low byte before the enum cast, so 257 reads as 1. The
			// setter stores the full enum value.
			get { return (TargetEnum)(byte)_TrackedTargetStruct.StatusType; }
			set { _TrackedTargetStruct.StatusType = (int)value; }
		}


		public AcquireTypeEnum AcquireType
		{
			// The cast is unchecked in both directions.
			get { return (AcquireTypeEnum)_TrackedTargetStruct.AutoAcquired; }
			set { _TrackedTargetStruct.AutoAcquired = (int)value; }
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Target constructor of receiving a byte array string
		/// by calling the server converter to convert it to a Target Structure,
		/// a generated ID will be assigned to the target.
		/// </summary>
		public Target(byte[] data)
		{
			// Conversion runs first, so if it throws, construction stops before the creation time,
			// the ID or the record are set.
			TrackedTarget tt = StructConvertor.BytesToTrackedTarget(data);
			_TimeCreated = NSDateTime.Instance.UtcNow;

			_ID = Guid.NewGuid();
			Copy(tt);

		}

		/// <summary>
		/// Contructor, copying settings and generating a new ID.
		/// </summary>
		public Target(TrackedTarget tt)
		{
			_TimeCreated = NSDateTime.Instance.UtcNow;
			_ID = Guid.NewGuid();
			Copy(tt);
		}

		/// <summary>
		/// Constructor, copying settings and generating a new ID. Lat/Lon is specified.
		/// </summary>
		public Target(TrackedTarget tt, double lat, double lon)
			: this(tt)
		{
			// Assigned to the field directly, bypassing the Position setter, so TimeModified is
			// not stamped here.
			_Position = new GlobePoint(lat, lon);
		}
		#endregion

		#region Equals

		/// <summary>
		/// Any object that is not a Target, including null, is unequal; a Target goes to the typed
		/// overload.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj is Target)
			{
				Target t = obj as Target;
				return Equals(t);
			}
			else
				return false;
		}

		public bool Equals(Target t)
		{
			// Two targets are equal when their server ids match, whatever their Guid, position or
			// other fields.
			if (t == null)
				return false;
			else if (t.ServerID!= ServerID)
				return false;
			else
				return true;
		}

		public override int GetHashCode()
		{
			// The server id itself is the hash, which stays consistent with Equals comparing only
			// server ids.
			return _TrackedTargetStruct.ServerTargetId;
		}

		#endregion
	}
}
