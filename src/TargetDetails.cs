/*
 * Holds one tracked target's range, bearing, speed, course, CPA and TCPA as integers, plus a
 * TowardsCPA flag, and renders them as text. ToString and GetValuesToString use reflection to find
 * the properties that carry TargetDetailsAttribute. They read each attribute's name and unit key
 * and format the value through NauticalFormatProvider, using a format string built from that key.
 * Equality compares only Distance, Bearing, Course and Speed, so two values that differ only in
 * CPA, TCPA or TowardsCPA count as equal.
 */
using System;
using System.Text;
using System.Reflection;
using Torrimex.Navsuite.Common.UnitConversion;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Navsuite.EventMediator;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.SharedLocalModules
{
    [Serializable]
	public struct TargetDetails
    {

        private int _Distance, _Bearing, _Course, _Speed, _CPA, _TCPA;
        private bool _TowardsCPA;

        /// <summary>
        /// The first attribute argument is the translation key for the label. The second is the
        /// unit key, used both to look up unit info and to build the format string.
        /// </summary>
        [TargetDetailsAttribute("Range", "DistanceLarge")]
        public int Distance
        {
            get { return _Distance; }
            set { _Distance = value; }
        }

        [TargetDetailsAttribute("Bearing", "Bearing")]
        public int Bearing
        {
            get { return _Bearing; }
            set { _Bearing = value; }
        }

        [TargetDetailsAttribute("Speed", "Speed")]
        public int Speed
        {
            get { return _Speed; }
            set { _Speed = value; }
        }

        [TargetDetailsAttribute("Course","Bearing")]
        public int Course
        {
            get { return _Course; }
            set { _Course = value; }
        }

        [TargetDetailsAttribute("CPA", "DistanceLarge")]
        public int CPA
        {
            get { return _CPA; }
            set { _CPA = value; }
        }

        [TargetDetailsAttribute("TCPA", "Time")]
        public int TCPA
        {
            get { return _TCPA; }
            set { _TCPA = value; }
        }

        /// <summary>
        /// Has no TargetDetailsAttribute, so neither text method includes this flag.
        /// </summary>
        public bool TowardsCPA
        {
            get { return _TowardsCPA; }
            set { _TowardsCPA = value; }
        }


        /// <summary>
        /// All fields are zero and false, the same as default(TargetDetails). Comparing to it with
        /// == checks only the four compared fields.
        /// </summary>
        public static readonly TargetDetails Null = new TargetDetails(0, 0, 0, 0, 0, 0, false);

        public static bool operator ==(TargetDetails td1, TargetDetails td2)
        {
            return (td1._Distance == td2._Distance &&
                    td1._Bearing == td2._Bearing &&
                    td1._Course == td2._Course &&
                    td1._Speed == td2._Speed);
        }

        /// <summary>
        /// The exact negation of ==: true as soon as any of the four compared fields differs.
        /// </summary>
        public static bool operator !=(TargetDetails td1, TargetDetails td2)
        {
            return (td1._Distance != td2._Distance ||
                    td1._Bearing != td2._Bearing ||
                    td1._Course != td2._Course ||
                    td1._Speed != td2._Speed);
        }

        /// <summary>
        /// Returns false for null or for a boxed value of another type. Otherwise it unboxes and
        /// defers to ==, so CPA, TCPA and TowardsCPA are ignored here too.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!GetType().Equals(obj.GetType()))
                return false;
            return this == (TargetDetails)obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Writes one line per attributed property: the translated name padded to 10 characters,
        /// then the value formatted with "ns.&lt;unit key&gt;.+u" and padded to 10, then a newline.
        /// Lines follow the order in which reflection returns the properties. Any exception is
        /// published, and the text built so far is returned, possibly empty.
        /// </summary>
        public override string ToString()
        {
            IUnitConversionInformation unit;
            StringBuilder result = new StringBuilder(System.String.Empty);
            try
            {
                
                NauticalFormatProvider formatProvider = NauticalFormatProvider.Instance;
                Type vType = this.GetType();
                PropertyInfo[] propertyInfos = vType.GetProperties();

                foreach (PropertyInfo propertyInfo in propertyInfos)
                {
                    TargetDetailsAttribute[] attributes = (TargetDetailsAttribute[])propertyInfo.GetCustomAttributes(typeof(TargetDetailsAttribute), false);
                    if (attributes != null && attributes.Length > 0)
                    {
                        string unitEnum = attributes[0].UnitEnum;
                        unit = formatProvider.GetUnitInfo(unitEnum);
                        result.AppendFormat(formatProvider, "{0,-10}{1,-10:ns." + unitEnum + ".+u}{2}",
                            LT.Get(attributes[0].Name),
                            propertyInfo.GetValue(this, new object[] { }),
                            System.Environment.NewLine);
                    }
                }
            }
            catch (Exception ex) { Torrimex.Toolkit.ExceptionManagement.ExceptionManager.Publish(ex); }
            return result.ToString();
        }

        /// <summary>
        /// Walks the properties like ToString but writes only the formatted values, each followed
        /// by "|". Six attributed properties give six values ending in a trailing "|". Errors are
        /// published and a partial string is returned.
        /// </summary>
        public string GetValuesToString()
        {
            IUnitConversionInformation unit;
            StringBuilder result = new StringBuilder(System.String.Empty);
            try
            {
                NauticalFormatProvider formatProvider = NauticalFormatProvider.Instance;
                Type vType = this.GetType();
                PropertyInfo[] propertyInfos = vType.GetProperties();

                foreach (PropertyInfo propertyInfo in propertyInfos)
                {
                    TargetDetailsAttribute[] attributes = (TargetDetailsAttribute[])propertyInfo.GetCustomAttributes(typeof(TargetDetailsAttribute), false);
                    if (attributes != null && attributes.Length > 0)
                    {
                        string unitEnum = attributes[0].UnitEnum;
                        unit = formatProvider.GetUnitInfo(unitEnum);
                        result.AppendFormat(formatProvider, "{0:ns." + unitEnum + ".+u}{1}",
                            propertyInfo.GetValue(this, new object[] { }),
                            "|");
                    }
                }
            }
            catch (Exception ex) { Torrimex.Toolkit.ExceptionManagement.ExceptionManager.Publish(ex); }
            return result.ToString();
        }

        /// <summary>
        /// Sets all seven fields, as a struct constructor must before it returns.
        /// </summary>
        public TargetDetails(int Distance, int Bearing, int Course, int Speed,
                                int CPA, int TCPA, bool towardsCPA)
        {
            _Distance = Distance;
            _Bearing = Bearing;
            _Course = Course;
            _Speed = Speed;
            _CPA = CPA;
            _TCPA = TCPA;
            _TowardsCPA = towardsCPA;
        }

        
    }
}
