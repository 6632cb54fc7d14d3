/*
 * Wraps CAD and alignment library calls for turnouts: picking a rail alignment, reading station,
 * angle and point on it, inserting a turnout block with a name attribute, and tagging that block
 * with XDATA under one application name. Turnouts are found again through that XDATA, so
 * GetTurnoutIDS and the delete helpers rely on SetTurnoutXDATA having been run on each block.
 * Several methods lock the current document around their edits and unlock it afterwards. It also
 * holds Win32 helpers for the host's main window and a reader that pulls an embedded image out of
 * a binary file.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;

using Quatania.GenericDatoMgd;
using Quatania.CADInterfaceMgd;
using Quatania.CADFactoryMgd;
using Quatania.CDEngineeringMix;
using Quatania.CDEngineeringMix.Tracciato;
using Quatania.CDFoundationMix;


namespace CdTurnout
{
    public static class CadHelper
    {
       /// <summary>
       /// Application name under which turnout XDATA is written, read and filtered. Writers,
       /// readers and the selection filter all use this one field, so they stay in step.
       /// </summary>
       private static string TURNOUT_APP = "CD-C_TURNOUT";

        /// <summary>
        /// Win32 imports. The helpers below pass them the current process's main window handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetActiveWindow")]
        static extern IntPtr SetActiveWindow(IntPtr hwnd);
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        static extern bool EnableWindow(IntPtr HWnd, bool Enabled);
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        static extern IntPtr SetFocus(IntPtr hwnd);


        /// <summary>
        /// Returns 1 only when an alignment was picked and its trTIPO value is 0. It returns 0 when
        /// nothing was picked, and also when the type is nonzero, after showing msgErrNotRail. In
        /// that second case trac still holds the picked object.
        /// </summary>
        public static int SelectRailAlignment(out ITracciato trac, string msgSelTrac, string msgErrNotRail)
        {
            //Seleziona il tracciato
            int flags = 1;
            ITracciatoFactoryMgd fact = ITracciatoFactoryMgd.getFactory(0);
            trac = fact.selezionaTracciato(msgSelTrac, flags, 1);

            if (trac == null)
                return 0;
            DatoMgd dt = new DatoMgd((int)CD_TRACCIATO_DATI.trTIPO);
            trac.getDato(dt);


            // Any nonzero type is rejected here as not a rail alignment.
            if (dt.intero != 0)
            {
                MessageBox.Show(msgErrNotRail, "CIVIL Design");
                return 0;
            }

            return 1;

        }

        /// <summary>
        /// Gets a point on the alignment, either from inputPoint or by prompting with selectMsg. It
        /// then asks the alignment for the station (prog) and angle (ang) at that point, and
        /// returns the point found on the alignment in pnt. The document stays locked for the whole
        /// exchange.
        /// </summary>
        public static int SelectAlignmentPositionData(Point3DMgd inputPoint, ITracciato tr, string selectMsg,
                                                 ref double prog, ref double ang, out Point3DMgd pnt)
        {
            int retVal = 0;

            pnt = null;
            IGeneralUtilsMgd gen = CADFactory.GetGeneralUtils();
            gen.LockCurDoc(true);
            Point3DMgd ptStart = null;

            // When a point is supplied, the prompt is skipped and the point counts as a successful
            // pick.
            if (inputPoint == null)
            {
                retVal = gen.GetPoint(null, selectMsg, out ptStart);
            }
            else
            {
                ptStart = inputPoint;
                retVal = (int)CDFoundation.CD_OK;
            }
            // A cancelled or failed prompt leaves retVal at 0 or below, so pnt stays null and prog
            // and ang are left unchanged.
            if (retVal > 0)
            {
                double d = 0;
                double h = 0;
                Point3DMgd pt = new Point3DMgd();
                Point3DMgd p = new Point3DMgd();

                // Only the point on the alignment is passed back. The distance d, the second point
                // pt and h are thrown away.
                retVal = tr.getDatiSuPunto(ptStart, ref prog, ref d, p, ref ang, pt, ref h);
                pnt = p;
            }
            gen.LockCurDoc(false);
            return retVal;
        }

        /// <summary>
        /// Evaluates the alignment at station prog and returns the point and angle there. p1 and h
        /// are thrown away, and pt is set even when the call fails, so callers should check the
        /// returned value.
        /// </summary>
        public static int GetAlignmentPositionDataAProg(double prog, ITracciato tr, out Point3DMgd pt, ref double ang)
        {
            pt = null;
            Point3DMgd p = new Point3DMgd();
            Point3DMgd p1 = new Point3DMgd();
            double h = 0;
            int retVal = tr.getDatiAProg(prog, p, ref ang, p1, ref h);

            pt = p;
            return retVal;
        }


        /// <summary>
        /// Inserts a turnout block on layer CD-TURNOUT. It uses the file at dwgPath when that
        /// string is non-empty, and otherwise the block definition trID. It then writes nome into
        /// the TURNOUT attribute.
        /// </summary>
        public static IBlockRefIDMgd DrawTurnoutBlockReference(string dwgPath, string nome, Point3DMgd insPoint, double rotation, ITableRecordIDMgd trID = null )
        {

            IEntityUtilsMgd eutil = CADFactory.GetEntityUtils();
            ITableUtilsMgd tutil = CADFactory.GetTableUtils();

            ILayerIDMgd pLayerId = null;

            // Adds the layer before insertion so that the block's layer name below refers to a
            // layer in the drawing.
            tutil.AddLayer(out pLayerId, "CD-TURNOUT", null );

            IBlockRefIDMgd blkId = null;

            CADDatoArrayMgd bkStruct = new CADDatoArrayMgd();
            bkStruct.Add((int)COSTANTE_CAD.CAD_PT_INS, insPoint);
            bkStruct.Add((int)COSTANTE_CAD.CAD_REAL_ROTATION, rotation); // insRotation [radians]
            bkStruct.Add((int)COSTANTE_CAD.CAD_STR_LAYERNAME, "CD-TURNOUT");

            if(dwgPath.Length > 0)
                eutil.DrawBlockRef(out blkId, dwgPath, bkStruct);
            else
                eutil.DrawBlockRef(out blkId, trID, bkStruct);


            //Set the ATTRIBUTES
            CADDatoArrayMgd attrs = new CADDatoArrayMgd();

            attrs.Add((int)CD_TURNOUT_DATI.ctrWNAME, nome); // Name Value

            // If the attribute can't be set, the new block is erased and null is returned, so no
            // block without a name is left behind.
            if (blkId.SetAttribute("TURNOUT", attrs) == 0)
            {
                eutil.EraseEntity(blkId);
                return null;
            }
            return blkId;
        }

        /// <summary>
        /// Writes the turnout's XDATA: the alignment's internal name, the block path, the
        /// direction, the station and the length. It returns 0 for an invalid id, and otherwise the
        /// SetXData result.
        /// </summary>
        public static int SetTurnoutXDATA(IBlockRefIDMgd id, string nomeInternoTrac, string cdBlkRelPath, int direzione,
                                                         double prog, double length)
        {
            if (!id.IsValid()) return 0;

            CADFactory.GetGeneralUtils().LockCurDoc(true);
            // Readers index these values by position, as GetTurnoutIDS does with NITRAC, so the
            // order of the Add calls is part of the stored format.
            CADDatoArrayMgd dbArr = new CADDatoArrayMgd();
            dbArr.Add((int)COSTANTE_CAD.CAD_XD_ID, TURNOUT_APP);
            dbArr.Add((int)COSTANTE_CAD.CAD_XD_STRING, nomeInternoTrac);
            dbArr.Add((int)COSTANTE_CAD.CAD_XD_STRING, cdBlkRelPath);
            dbArr.Add((int)COSTANTE_CAD.CAD_XD_SHORT, direzione);
            dbArr.Add((int)COSTANTE_CAD.CAD_XD_REAL, prog);
            dbArr.Add((int)COSTANTE_CAD.CAD_XD_REAL, length);

            int retVal = id.SetXData(dbArr);
            CADFactory.GetGeneralUtils().LockCurDoc(false);

            return retVal;
        }
        /// <summary>
        /// Clears xd and refills it with this entity's turnout XDATA. Any earlier contents of xd
        /// are lost even when the read finds nothing.
        /// </summary>
        public static int GetTurnoutXDATA(IEntityIDMgd id, CADDatoArrayMgd xd)
        {
            if (!id.IsValid()) return 0;
            xd.Clear();
            return id.GetXData(TURNOUT_APP, xd);
        }

        public static string GetBlockName(IBlockRefIDMgd id)
        {
            IBlockIDMgd blkId = null;
            id.GetBlockID(out blkId);
            CADDatoArrayMgd s = new CADDatoArrayMgd();
            s.Add(2); //blkname filter
            ((ITableRecordIDMgd)blkId).GetDato(s);
            return s[0].GetStringa();
        }

        public static int GetBlockTableRecordId(out ITableRecordIDMgd trId, string blockName)
        {
            return CADFactory.GetTableUtils().FindTableRecord(out trId, (int)COSTANTE_CAD.CAD_ID_BLOCKTABLE, blockName);
        }

        /// <summary>
        /// Scans the whole drawing for entities carrying turnout XDATA, and adds to ids those whose
        /// alignment name equals nomeInternoTrac. The return value is the selection call's result,
        /// not the number of matches.
        /// </summary>
        public static int GetTurnoutIDS(string nomeInternoTrac, CADDatoArrayMgd ids)
        {
            int retVal = 0;

            CADDatoArrayMgd xdFilter = new CADDatoArrayMgd();
            CADDatoArrayMgd selection = new CADDatoArrayMgd();

            xdFilter.Add((int)COSTANTE_CAD.CAD_XD_ID, TURNOUT_APP);
            retVal = CADFactory.GetEntityUtils().SSGetEntity(selection, "_X", null, null, xdFilter, 10002);
            int index = 0;
            foreach (CADDatoArrayMgd.CADDato d in selection)
            {
                IEntityIDMgd id = d.GetEntityID();
                CADDatoArrayMgd xd = new CADDatoArrayMgd();
                id.GetXData(TURNOUT_APP, xd);
                if (xd.GetCount() > 0)
                {
                    // NITRAC is the nomeInternoTrac written by SetTurnoutXDATA. Only entities with
                    // matching XDATA are added, keyed 0, 1, 2 and so on.
                    if (xd[(int)TurnoutManager.TURNOUT_XDCODE.NITRAC].GetStringa() == nomeInternoTrac)
                    {
                        ids.Add(index++, id);
                    }
                }
            }
            return retVal;
        }


        /// <summary>
        /// Erases every entity in ids inside one document lock. Only the last erase's result is
        /// returned, so an earlier failure is hidden, and an empty ids gives 0.
        /// </summary>
        public static int DeleteTurnoutBlockReferences(CADDatoArrayMgd ids)
        {
            int retVal = 0;
            CADFactory.GetGeneralUtils().LockCurDoc(true);

            foreach (CADDatoArrayMgd.CADDato d in ids)
            {
                retVal = CADFactory.GetEntityUtils().EraseEntity(d.GetEntityID());
                
            }
            CADFactory.GetGeneralUtils().LockCurDoc(false);

            return retVal;

        }
        /// <summary>
        /// Erases one entity inside its own lock and returns the erase result.
        /// </summary>
        public static int DeleteSingleTurnoutBlockReference(IEntityIDMgd blkId)
        {
            CADFactory.GetGeneralUtils().LockCurDoc(true);
            int retVal = CADFactory.GetEntityUtils().EraseEntity(blkId);
            CADFactory.GetGeneralUtils().LockCurDoc(false);

            return retVal;

        }

        /// <summary>
        /// Finds the civil alignment whose internal name equals nomeInterno. tr stays null when no
        /// candidate matches.
        /// </summary>
        public static void GetTracciatoDaNomeInterno(string nomeInterno, out ITracciato tr )
        {
            //ricerca polilinea
            tr = null;
            IEntityUtilsMgd eutil = CADFactory.GetEntityUtils();
            CADDatoArrayMgd dbFiltri1 = new CADDatoArrayMgd();
            // Filter: (XDATA of CD-CIVIL_DESIGN-CD-PD and type POLYLINE) or type CDTRACCIATO.
            dbFiltri1.Add((int)COSTANTE_CAD.CAD_STR_DXF_CONNECTOR, "<or");
            dbFiltri1.Add((int)COSTANTE_CAD.CAD_STR_DXF_CONNECTOR, "<and");
            dbFiltri1.Add((int)COSTANTE_CAD.CAD_XD_ID, "CD-CIVIL_DESIGN-CD-PD");
            dbFiltri1.Add((int)COSTANTE_CAD.CAD_STR_DXF_TYPE, "POLYLINE");
            dbFiltri1.Add((int)COSTANTE_CAD.CAD_STR_DXF_CONNECTOR, "and>");
            dbFiltri1.Add((int)COSTANTE_CAD.CAD_STR_DXF_TYPE, "CDTRACCIATO");
            dbFiltri1.Add((int)COSTANTE_CAD.CAD_STR_DXF_CONNECTOR, "or>");

            CADDatoArrayMgd selection = new CADDatoArrayMgd();
            eutil.SSGetEntity(selection, "_X",
                    new CADDatoArrayMgd(), null, dbFiltri1,
                                 (int)COSTANTE_CAD.CAD_STR_DXF_ENAME);

            foreach (CADDatoArrayMgd.CADDato d in selection)
            {
                IEntityIDMgd id = d.GetEntityID();

                // A fresh object is loaded for each candidate. Every candidate that does not match
                // is released with liberaPtr, while the match is kept and handed to the caller.
                ITracciato tr0 = (ITracciato)ITracciatoFactoryMgd.getFactory(0).getTracciato(0);
                // A candidate must load, be of civil type and have a matching internal name to be
                // kept.
                if (tr0.caricaDaId(id) > 0)
                {
                    if (tr0.getTipoTracciato() == (int)CD_TIPO_TRACCIATO.CD_TRAC_CIVIL)
                    {
                        DatoMgd dt = new DatoMgd((int)CD_TRACCIATO_DATI.trNOME_INTERNO);
                        tr0.getDato(dt);
                        if (dt.stringa == nomeInterno)
                        {
                            tr = tr0;
                            break;
                        }
                    }
                }
                tr0.liberaPtr();
            }
        }

        /// <summary>
        /// Reads the symbol CD-CGENUPDATE1 and returns true only if bit 0x200000 of its first
        /// integer is set. For example, 0x200001 gives true and 0x100000 gives false. A failed read
        /// gives false.
        /// </summary>
        public static bool DynamicUpdate()
        {
            bool result = false;
            CADDatoArrayMgd curDatums = new CADDatoArrayMgd();
            if (CADFactory.GetGeneralUtils().GetSym("CD-CGENUPDATE1", curDatums) > 0)
            {
                if ((curDatums[0].GetIntero() & 0x200000) == 0x200000)
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// These three helpers act on the current process's main window. Its handle is IntPtr.Zero
        /// when the process has no main window.
        /// </summary>
        public static void _SetActiveMainWindow()
        {
            SetActiveWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
        }

        public static void _EnableMainWindow(bool enable)
        {
            // Passing false disables input to the main window. A later call with true must restore
            // it.
            EnableWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, enable);
        }

        public static void _SetFocusMainWindow()
        {
            IntPtr hwnd = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
            SetFocus(hwnd);
            
        }

        /// <summary>
        /// Reads an image from a binary file. It returns null when there are one or fewer entries,
        /// when no entry is usable, when a type 3 entry comes first, or on any exception.
        /// </summary>
        public static Bitmap GetBitmap(string filename)
        {
            try
            {
                // The stream and reader are closed when the method returns, and
                // FileShare.ReadWrite lets the file be read while another process holds it open
                // for writing.
                using FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                using BinaryReader br = new BinaryReader(fs);
                fs.Seek(13, SeekOrigin.Begin);
                // The int at byte 13 gives a position. The entry count is read 20 bytes past that
                // position, and a 9-byte table of type, offset and size follows for each entry.
                fs.Seek(20 + br.ReadInt32(), SeekOrigin.Begin);
                byte numEntries = br.ReadByte();
                // A file with a single entry is treated as having no image.
                if (numEntries <= 1)
                    return null;
                for (short i = 1; i <= numEntries; i++)
                {
                    byte type = br.ReadByte();
                    int offset = br.ReadInt32();
                    int size = br.ReadInt32();
                    // A type 6 entry is decoded by Image.FromStream and copied into a new Bitmap.
                    if (type == 6)
                    {
                        fs.Seek(offset, SeekOrigin.Begin);
                        MemoryStream ms = new MemoryStream(br.ReadBytes(size));
                        return new Bitmap(Image.FromStream(ms));
                    }
                    else if (type == 2)
                    {
                        fs.Seek(offset, SeekOrigin.Begin);
                        br.ReadBytes(14);

                        // Reads a 16-bit value 14 bytes into the entry and a 32-bit value 20 bytes
                        // into it, then rereads the whole entry from its start.
                        ushort bitsPerPixel = br.ReadUInt16();
                        br.ReadBytes(4);
                        uint dataOffset = br.ReadUInt32();
                        fs.Seek(offset, SeekOrigin.Begin);
                        byte[] dib = br.ReadBytes(size);
                        // Palette size is 4 bytes per colour for 8 bits or fewer. For example, 8
                        // bpp gives 4 × 256 = 1024 bytes, and 24 bpp gives 0.
                        uint colorTableBytes = (uint)(bitsPerPixel < 9 ? 4 * Math.Pow(2, bitsPerPixel) : 0);

                        MemoryStream outStream = new MemoryStream();
                        BinaryWriter writer = new BinaryWriter(outStream);
                        writer.Write((UInt16)0x4d42);
                        uint totalSize = (uint)(14 + 40 + colorTableBytes + dataOffset);
                        writer.Write(totalSize);
                        writer.Write((UInt16)0);
                        writer.Write((UInt16)0);
                        // The pixel data offset is 14 + 40 + palette bytes. For 8 bpp this is 54 +
                        // 1024 = 1078.
                        writer.Write((uint)(54 + colorTableBytes));
                        writer.Write(dib);
                        writer.Flush();
                        // The stream is rewound before it is handed to Bitmap.
                        outStream.Position = 0;
                        return new Bitmap(outStream);
                    }
                    else if (type == 3)
                    {
                        return null;
                    }
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

    }

}
