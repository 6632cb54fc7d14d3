// Stand-in for the host CAD's managed interface (CADInterfaceMgd, CADFactoryMgd): the calls that
// the plug-in makes, carried out on the in-memory drawing of HostStandIn.Drawing. Numeric codes
// are this stand-in's own choice. Not the host's code.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using HostStandIn;
using Quatania.GenericDatoMgd;

namespace Quatania.CADInterfaceMgd
{
    public enum COSTANTE_CAD
    {
        CAD_STR_DXF_TYPE = 0,
        CAD_STR_DXF_ENAME = -1,
        CAD_STR_DXF_CONNECTOR = -4,
        CAD_STR_LAYERNAME = 8,
        CAD_PT_INS = 10,
        CAD_REAL_ROTATION = 50,
        CAD_ID_BLOCKTABLE = 1,
        CAD_XD_STRING = 1000,
        CAD_XD_ID = 1001,
        CAD_XD_REAL = 1040,
        CAD_XD_SHORT = 1070
    }

    public static class CADDefine
    {
        public const int TR_TAG = 1;
        public const int TR_INSERTIONPOINT = (int)COSTANTE_CAD.CAD_PT_INS;
        public const int TR_INSERTIONANGLE = (int)COSTANTE_CAD.CAD_REAL_ROTATION;
    }

    public class IEntityIDMgd
    {
        internal readonly Entity Entity;

        public IEntityIDMgd(Entity entity) { Entity = entity; }

        public bool IsValid() { return Entity != null && Drawing.Entities.Contains(Entity); }

        public void GetAsciiHandle(ref string handle) { handle = Entity.Handle; }

        public int GetXData(string app, CADDatoArrayMgd arr)
        {
            CADDatoArrayMgd xd;
            if (!IsValid() || !Entity.XData.TryGetValue(app, out xd)) return 0;
            foreach (CADDatoArrayMgd.CADDato d in xd) arr.Add(d);
            return 1;
        }

        /// <summary>Stores the list under the application that its first item names.</summary>
        public int SetXData(CADDatoArrayMgd arr)
        {
            if (!IsValid()) return 0;
            CADDatoArrayMgd copy = new CADDatoArrayMgd();
            foreach (CADDatoArrayMgd.CADDato d in arr) copy.Add(d);
            Entity.XData[arr[0].GetStringa()] = copy;
            return 1;
        }
    }

    public class IBlockRefIDMgd : IEntityIDMgd
    {
        public IBlockRefIDMgd(Entity entity) : base(entity) { }

        private BlockReference Ref { get { return (BlockReference)Entity; } }

        private AttributeReference Attribute(string tag)
        {
            return IsValid() ? Ref.Attributes.FirstOrDefault(a => a.Tag == tag) : null;
        }

        public int SetAttribute(string tag, CADDatoArrayMgd arr)
        {
            AttributeReference a = Attribute(tag);
            if (a == null) return 0;
            foreach (CADDatoArrayMgd.CADDato d in arr)
            {
                if (d.Code == CADDefine.TR_TAG) a.Text = d.GetStringa();
                else if (d.Code == CADDefine.TR_INSERTIONPOINT) a.Position = d.GetPunto().Copy();
                else if (d.Code == CADDefine.TR_INSERTIONANGLE) a.Angle = d.GetDouble();
            }
            return 1;
        }

        public int GetAttribute(string tag, CADDatoArrayMgd arr)
        {
            AttributeReference a = Attribute(tag);
            if (a == null) return 0;
            foreach (CADDatoArrayMgd.CADDato d in arr)
            {
                if (d.Code == CADDefine.TR_TAG) d.Set(a.Text);
                else if (d.Code == CADDefine.TR_INSERTIONPOINT) d.Set(a.Position.Copy());
                else if (d.Code == CADDefine.TR_INSERTIONANGLE) d.Set(a.Angle);
            }
            return 1;
        }

        public void GetBlockID(out IBlockIDMgd blkId) { blkId = new IBlockIDMgd(Ref.Block); }

        public void GetDato(CADDatoArrayMgd arr)
        {
            foreach (CADDatoArrayMgd.CADDato d in arr)
            {
                if (d.Code == CADDefine.TR_INSERTIONPOINT) d.Set(Ref.Position.Copy());
                else if (d.Code == CADDefine.TR_INSERTIONANGLE) d.Set(Ref.Rotation);
            }
        }

        public void SetDato(CADDatoArrayMgd arr)
        {
            foreach (CADDatoArrayMgd.CADDato d in arr)
            {
                if (d.Code == CADDefine.TR_INSERTIONPOINT) Ref.Position = d.GetPunto().Copy();
                else if (d.Code == CADDefine.TR_INSERTIONANGLE) Ref.Rotation = d.GetDouble();
            }
        }
    }

    /// <summary>A record of the block table, named by its block.</summary>
    public class ITableRecordIDMgd
    {
        internal readonly string Name;

        public ITableRecordIDMgd(string name) { Name = name; }

        public void GetDato(CADDatoArrayMgd arr)
        {
            foreach (CADDatoArrayMgd.CADDato d in arr)
                if (d.Code == 2) d.Set(Name);
        }
    }

    public class IBlockIDMgd : ITableRecordIDMgd
    {
        public IBlockIDMgd(string name) : base(name) { }
    }

    public class ILayerIDMgd
    {
        internal readonly string Name;

        public ILayerIDMgd(string name) { Name = name; }
    }

    public class IDatabaseMgd
    {
        public void GetEntityID(ref IBlockRefIDMgd id, string handle)
        {
            BlockReference e = Drawing.Find(handle) as BlockReference;
            id = e == null ? null : new IBlockRefIDMgd(e);
        }
    }

    public class IGeneralUtilsMgd
    {
        public void LockCurDoc(bool doLock) { Drawing.LockCount += doLock ? 1 : -1; }

        public bool IsCDInizializzato() { return Directory.Exists(Drawing.CDPath); }

        public string GetCDPath() { return Drawing.CDPath; }

        public void Prompt(string text) { Console.Write(text); }

        public int GetSym(string name, CADDatoArrayMgd arr)
        {
            int value;
            if (!Drawing.SysVars.TryGetValue(name, out value)) return 0;
            arr.Add(0, value);
            return 1;
        }

        public void GetCurDb(out IDatabaseMgd db) { db = new IDatabaseMgd(); }

        /// <summary>Reads "x,y" or "x,y,z": CD_OK, or -1 when cancelled or not a point.</summary>
        public int GetPoint(Point3DMgd basePoint, string prompt, out Point3DMgd pt)
        {
            pt = null;
            string line = Drawing.ReadPick(prompt);
            double[] v = (line ?? "").Split(',').Select(s =>
            {
                double d;
                return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : double.NaN;
            }).ToArray();
            if (line == null || v.Length < 2 || v.Length > 3 || v.Any(double.IsNaN)) return -1;
            pt = new Point3DMgd(v[0], v[1], v.Length > 2 ? v[2] : 0);
            return (int)Quatania.CDFoundationMix.CDFoundation.CD_OK;
        }
    }

    public class IEntityUtilsMgd
    {
        /// <summary>Defines the block from the model file (one attribute tag a line) unless defined, then inserts it.</summary>
        public int DrawBlockRef(out IBlockRefIDMgd id, string path, CADDatoArrayMgd data)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            if (File.Exists(path) && !Drawing.Blocks.ContainsKey(name))
            {
                Drawing.Blocks[name] = File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0).ToList();
            }
            return DrawBlockRef(out id, File.Exists(path) ? new ITableRecordIDMgd(name) : null, data);
        }

        public int DrawBlockRef(out IBlockRefIDMgd id, ITableRecordIDMgd record, CADDatoArrayMgd data)
        {
            BlockReference r = new BlockReference();
            id = new IBlockRefIDMgd(r);
            if (record == null || !Drawing.Blocks.ContainsKey(record.Name)) return 0;
            r.Block = record.Name;
            foreach (CADDatoArrayMgd.CADDato d in data)
            {
                if (d.Code == (int)COSTANTE_CAD.CAD_PT_INS) r.Position = d.GetPunto().Copy();
                else if (d.Code == (int)COSTANTE_CAD.CAD_REAL_ROTATION) r.Rotation = d.GetDouble();
                else if (d.Code == (int)COSTANTE_CAD.CAD_STR_LAYERNAME) r.Layer = d.GetStringa();
            }
            r.Attributes = Drawing.Blocks[r.Block].Select(t => new AttributeReference { Tag = t, Position = r.Position.Copy() }).ToList();
            Drawing.Add(r);
            return 1;
        }

        public int EraseEntity(IEntityIDMgd id) { return Drawing.Entities.Remove(id.Entity) ? 1 : 0; }

        /// <summary>Appends every entity that passes the filter; returns their count.</summary>
        public int SSGetEntity(CADDatoArrayMgd result, string mode, CADDatoArrayMgd points, CADDatoArrayMgd points2, CADDatoArrayMgd filter, int code)
        {
            int count = 0;
            foreach (Entity e in Drawing.Entities.ToList())
            {
                int i = 0;
                if (Passes(e, filter, ref i, false))
                {
                    result.Add(code, Drawing.IdOf(e));
                    count++;
                }
            }
            return count;
        }

        /// <summary>Plain items must all hold; "&lt;or" ... "or&gt;" needs one, "&lt;and" ... "and&gt;" all.</summary>
        private static bool Passes(Entity e, CADDatoArrayMgd filter, ref int i, bool any)
        {
            bool result = !any;
            while (i < filter.GetCount())
            {
                CADDatoArrayMgd.CADDato d = filter[i++];
                bool ok = true;
                if (d.Code == (int)COSTANTE_CAD.CAD_STR_DXF_CONNECTOR)
                {
                    if (d.GetStringa().EndsWith(">")) return result;
                    ok = Passes(e, filter, ref i, d.GetStringa() == "<or");
                }
                else if (d.Code == (int)COSTANTE_CAD.CAD_XD_ID) ok = e.XData.ContainsKey(d.GetStringa());
                else if (d.Code == (int)COSTANTE_CAD.CAD_STR_DXF_TYPE) ok = e.Type == d.GetStringa();
                result = any ? result || ok : result && ok;
            }
            return result;
        }

        /// <summary>Reads a block reference's handle: 1, 0 when there is none such, -1 when cancelled.</summary>
        public int SelBlockRef(string prompt, out IBlockRefIDMgd id, out Point3DMgd pt)
        {
            id = null;
            pt = null;
            string handle = Drawing.ReadPick(prompt);
            if (handle == null) return -1;
            BlockReference r = Drawing.Find(handle.ToUpperInvariant()) as BlockReference;
            if (r == null) return 0;
            id = new IBlockRefIDMgd(r);
            pt = r.Position.Copy();
            return 1;
        }
    }

    public class ITableUtilsMgd
    {
        public int AddLayer(out ILayerIDMgd layer, string name, CADDatoArrayMgd data)
        {
            Drawing.Layers.Add(name);
            layer = new ILayerIDMgd(name);
            return 1;
        }

        public int FindTableRecord(out ITableRecordIDMgd record, int table, string name)
        {
            record = table == (int)COSTANTE_CAD.CAD_ID_BLOCKTABLE && Drawing.Blocks.ContainsKey(name) ? new ITableRecordIDMgd(name) : null;
            return record == null ? 0 : 1;
        }
    }
}

namespace Quatania.CADFactoryMgd
{
    using Quatania.CADInterfaceMgd;

    public static class CADFactory
    {
        public static IGeneralUtilsMgd GetGeneralUtils() { return new IGeneralUtilsMgd(); }
        public static IEntityUtilsMgd GetEntityUtils() { return new IEntityUtilsMgd(); }
        public static ITableUtilsMgd GetTableUtils() { return new ITableUtilsMgd(); }
    }
}
