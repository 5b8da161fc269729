/*
 * Attributes describing targets: display details carrying a unit enum name and a relative flag,
 * the target state that tags a class as an alarm, and handler types, several of which may be
 * attached to one element.
 */
using System;
using Torrimex.Navsuite.RadarServer;

namespace Torrimex.Navsuite.SharedLocalModules
{
	[AttributeUsage(AttributeTargets.All)]
	public class TargetDetailsAttribute : Attribute
	{
		public TargetDetailsAttribute(string name,string unitEnum,bool relative)
		{
			_Name = name;
			_UnitEnum = unitEnum;
			_Relative = relative;
		}

		/// <summary>
		/// Leaves Relative at its initializer value, false.
		/// </summary>
		public TargetDetailsAttribute(string name,string unitEnum)
		{
			_Name = name;
			_UnitEnum = unitEnum;
		}

		private string _Name;
		public string Name
		{
			get {return _Name;}
		}

		private string _UnitEnum;
		public string UnitEnum
		{
			get {return _UnitEnum;}
		}

		private bool _Relative = false;
		public bool Relative
		{
			get {return _Relative;}
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class TargetAlarmAttribute : Attribute
	{
		/// <summary>
		/// Uses default(TargetEnum), the enum's zero value.
		/// </summary>
		public TargetAlarmAttribute():this(default(TargetEnum)) {}
		public TargetAlarmAttribute(TargetEnum TargetState)
		{
			_TargetState = TargetState;
		}

		private TargetEnum _TargetState;
		public TargetEnum TargetState
		{
			get {return _TargetState;}
		}		
	}

	[AttributeUsage(AttributeTargets.All,AllowMultiple=true)]
	public class TargetAlarmHandlerAttribute : Attribute
	{
		public TargetAlarmHandlerAttribute(Type type)
		{
			_Type = type;
		}

		private Type _Type;
		public Type Type
		{
			get {return _Type;}
		}
	}
}
