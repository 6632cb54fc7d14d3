// Stand-in for the host CAD's managed data types (GenericDatoMgd): plain value holders, written
// from the calls that the plug-in makes. Not the host's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quatania.GenericDatoMgd
{
    /// <summary>A coded value of an engineering object, filled by the object's getDato.</summary>
    public class DatoMgd
    {
        public int codice;
        public int intero;
        public string stringa = "";
        public double reale;

        public DatoMgd() { }
        public DatoMgd(int codice) { this.codice = codice; }
    }

    public class Point3DMgd
    {
        public double x;
        public double y;
        public double z;

        public Point3DMgd() { }
        public Point3DMgd(double x, double y, double z = 0) { this.x = x; this.y = y; this.z = z; }

        public Point3DMgd Copy() { return new Point3DMgd(x, y, z); }
        public override string ToString() { return FormattableString.Invariant($"{x:0.###},{y:0.###},{z:0.###}"); }
    }

    /// <summary>An ordered list of coded values, as the host passes data in and out.</summary>
    public class CADDatoArrayMgd : IEnumerable<CADDatoArrayMgd.CADDato>
    {
        public class CADDato
        {
            public int Code;
            public object Value;

            public CADDato(int code, object value) { Code = code; Value = value; }

            public Quatania.CADInterfaceMgd.IEntityIDMgd GetEntityID() { return Value as Quatania.CADInterfaceMgd.IEntityIDMgd; }
            public string GetStringa() { return Value as string ?? ""; }
            public int GetIntero() { return Value == null ? 0 : Convert.ToInt32(Value); }
            public double GetDouble() { return Value == null ? 0 : Convert.ToDouble(Value); }
            public Point3DMgd GetPunto() { return Value as Point3DMgd; }
            public void Set(object value) { Value = value; }
        }

        private readonly List<CADDato> items = new List<CADDato>();

        public void Add(int code) { items.Add(new CADDato(code, null)); }
        public void Add(int code, string value) { items.Add(new CADDato(code, value)); }
        public void Add(int code, int value) { items.Add(new CADDato(code, value)); }
        public void Add(int code, double value) { items.Add(new CADDato(code, value)); }
        public void Add(int code, Point3DMgd value) { items.Add(new CADDato(code, value)); }
        public void Add(int code, Quatania.CADInterfaceMgd.IEntityIDMgd value) { items.Add(new CADDato(code, value)); }

        /// <summary>Appends a copy of the item.</summary>
        internal void Add(CADDato item) { items.Add(new CADDato(item.Code, item.Value)); }

        public CADDato this[int index] { get { return items[index]; } }
        public int GetCount() { return items.Count; }
        public void Clear() { items.Clear(); }

        public IEnumerator<CADDato> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
    }
}
