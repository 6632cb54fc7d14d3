/*
 * Manages the turnouts placed along one alignment in a CAD drawing. It reads a library of turnout
 * drawing files from disk, reads turnout block references and their extended data back from the
 * drawing, and redraws or repositions those blocks. The constructor caches values read from the
 * held ITracciato and a copy of its profile polyline, and later calls all go through that same
 * alignment. LoadTurnoutResources fills TurnoutDwg, which GetTurnoutDwgModels and
 * GetTurnoutDwgInfos then query. LoadTurnoutsFromDrawing fills AlignmentTurnouts or SingleTurnout
 * and keeps the block ids it read, which DrawTurnouts later deletes before redrawing, so loading
 * has to come first. TurnoutDwgFile derives type, side, radius, tangent and model from a file
 * name, and TurnoutElement pairs one of these with a position on the alignment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quatania.CADFactoryMgd;
using Quatania.CADInterfaceMgd;
using Quatania.CDEngineeringMix;
using Quatania.CDEngineeringMix.GestOggetto;
using Quatania.CDGeometryMix;
using Quatania.GenericDatoMgd;
using Quatania.CDEngineeringMix.Norma;
using Quatania.CDEngineeringMix.Tracciato;
using Quatania.CDEngineeringMix.Profilo;
using Quatania.CDFoundationMix;

namespace CdTurnout
{
    public class TurnoutManager
    {
        /// <summary>
        /// Positions inside the extended data array that GetTurnoutXDATA returns, used directly as
        /// indexes. SetTurnoutXDATA is passed its values in the same order: alignment internal
        /// name, relative folder, direction, progressive and length.
        /// </summary>
        public enum TURNOUT_XDCODE
        {
            NITRAC = 1,
            CDRELDIR = 2,
            DIR = 3,
            PROGRESSIVA = 4,
            LUNGHEZZA = 5
        }


        /// <summary>
        /// Any value other than AVANTI counts as reversed: the "_Back" drawing is chosen when it
        /// exists, and UpdateTurnoutElement adds half a turn to the azimuth.
        /// </summary>
        public enum TURNOUT_DIR { AVANTI = 0, INDIETRO = 1 };
        /// <summary>
        /// Set by TurnoutDwgFile from the last two letters of the file name. NS is what any other
        /// ending gets.
        /// </summary>
        public enum TURNOUT_SIDE { SX = 0, DX = 1, SM = 2, NS = 3 };
        public enum TURNOUT_TYPE { SEMPLICE = 0, INTERSEZIONE = 1 };

        private ITracciato trac = null;
        /// <summary>
        /// Filled once by the constructor and used only when LoadTurnoutsFromDrawing is asked for
        /// profile data.
        /// </summary>
        private IPolilinea polProf = null;
        /// <summary>
        /// Stays null until LoadTurnoutsFromDrawing runs with loadProfileData and polProf is not
        /// null.
        /// </summary>
        private IProfilo prof = null;


        /// <summary>
        /// Refilled by LoadTurnoutsFromDrawing and extended by AddTurnoutElement. DrawTurnouts
        /// draws every entry.
        /// </summary>
        public List<TurnoutElement> AlignmentTurnouts { get; set; } = new List<TurnoutElement>();

        /// <summary>
        /// Set either by CreatSingleTurnout or by LoadTurnoutsFromDrawing when it is given a single
        /// block. DrawSingleTurnout dereferences it without a null check.
        /// </summary>
        public TurnoutElement SingleTurnout { get; set; } = null;


        /// <summary>
        /// Joined to folder names by plain concatenation, so it has to end with a directory
        /// separator.
        /// </summary>
        private string pathcd = "";
        private string turnoutFolder = "";
        private string nomeTracciato = "";
        private string nomeInternoTracciato = "";
        private double progI = 0;
        private double progF = 0;

        /// <summary>
        /// Block ids read by the last LoadTurnoutsFromDrawing. DrawTurnouts deletes these, and
        /// nothing here adds the blocks it draws.
        /// </summary>
        private CADDatoArrayMgd turnoutAlignmentEntIDS = new CADDatoArrayMgd();


        /// <summary>
        /// Reads four values from the alignment by numeric id, then takes a copy of the profile
        /// polylines. _trac is dereferenced at once, so it must not be null.
        /// </summary>
        public TurnoutManager(string _pathcd, ITracciato _trac)
        {
            pathcd = _pathcd;
            // With pathcd "<cd>\" and '\' as separator, this gives "<cd>\Rail\Turnouts\".
            turnoutFolder = pathcd + Path.Combine("Rail", "Turnouts") + Path.DirectorySeparatorChar;
            trac = _trac;

            // recupero nome tracciato
            DatoMgd nomeTracDato = new DatoMgd(22400);
            trac.getDato(nomeTracDato);
            nomeTracciato = nomeTracDato.stringa;

            // recupero nome interno tracciato
            nomeTracDato = new DatoMgd(22403);
            trac.getDato(nomeTracDato);
            nomeInternoTracciato = nomeTracDato.stringa;

            // recupero progIniziale
            DatoMgd progDato = new DatoMgd(22153);
            trac.getDato(progDato);
            progI = progDato.reale;

            // recupero progFinale
            progDato = new DatoMgd(22154);
            trac.getDato(progDato);
            progF = progDato.reale;


            // recupero profilo e plano altimetrico
            IPolilinea l = null;
            IGestioneOggettoMgd goProfilo = trac.getCartiglioProfilo();
            // Only the first polyline is kept, in polProf. The second output, l, is dropped when
            // the constructor returns.
            trac.getCopiaProfiliProgetto(out polProf, out l, goProfilo);
        }

        // getters
        //
        public string GetNomeTracciato() { return nomeTracciato; }
        public string GetNomeInternoTracciato() { return nomeInternoTracciato; }
        public double GetProgI() { return progI; }
        public double GetProgF() { return progF; }

        /// <summary>
        /// Returns 0 when there is no alignment. Otherwise it reads value 1003 from the rule set
        /// that applies at prog.
        /// </summary>
        public double GetVelProgetto(double prog)
        {
            double velRif = 0;
            if (trac != null)
            {
                INormaMgd norma = trac.getNormativa(prog);
                DatoMgd velRifDato = new DatoMgd();
                norma.getDato(1003, velRifDato);
                velRif = velRifDato.reale;
            }
            return velRif;
        }

        public ITracciato GetTracciato() { return trac; }
        /// <summary>
        /// Null until profile data has been loaded. LoadTurnoutsFromDrawing calls liberaPtr on this
        /// object before it returns.
        /// </summary>
        public IProfilo GetProfilo() { return prof; }



        // tabella dei turnout dwg presenti
        // Key -> tipo materiale
        // Value -> lista dei turnout Dwg disponibili per questo tipo
        //
        public Dictionary<string, List<TurnoutDwgFile>> TurnoutDwg { get; set; } = new Dictionary<string, List<TurnoutDwgFile>>();



        // carico le risorse dai file dwg
        //
        public int LoadTurnoutResources()
        {
            // controllo se esiste la directory
            if (!Directory.Exists(turnoutFolder))
            {
                // With no library folder, 0 is returned and TurnoutDwg is left as it was.
                return (0);
            }
            // mi ricavo le subfolders e i files dwg nella cartella principale
            List<string> subFolders = new List<string>(Directory.GetDirectories(turnoutFolder));
            List<string> fileDwg = new List<string>(Directory.GetFiles(turnoutFolder, "*.dwg"));

            // leggo files nelle subFolders
            foreach (string folder in subFolders)
            {
                // The key is the subfolder's own name. For example, "<cd>\Rail\Turnouts\M" gives
                // "M". Only the direct subfolders are read, so a nested "Back" folder is never
                // listed as a model.
                string materialeKey = Path.GetFileName(folder);
                // elenco tutti i files dwg
                List<string> dwgPaths = new List<string>(Directory.GetFiles(folder, "*.dwg"));
                // A subfolder without any .dwg file adds no key, so GetTurnoutDwgModels returns
                // null for it.
                if (dwgPaths.Count > 0)
                {
                    List<TurnoutDwgFile> listDwg = new List<TurnoutDwgFile>();
                    foreach (string path in dwgPaths)
                    {
                        listDwg.Add(new TurnoutDwgFile(path));
                    }
                    // Dictionary.Add throws when the key is already present. A second call
                    // therefore fails unless TurnoutDwg is cleared first.
                    TurnoutDwg.Add(materialeKey, listDwg);
                }
            }

            return (1);
        }

        /// <summary>
        /// DwgFile comes from the parameterless constructor, with an empty path and name. Until it
        /// is replaced, DrawSingleTurnout takes the block-name branch with that empty name.
        /// </summary>
        public void CreatSingleTurnout(double prog, double azimuth, Point3DMgd insPoint)
        {
            SingleTurnout = new TurnoutElement(prog);
            SingleTurnout.Azimuth = azimuth;
            SingleTurnout.Point = insPoint;
        }


        /// <summary>
        /// Reads turnout blocks from the drawing: either the one given block or every block that
        /// CadHelper finds for this alignment's internal name. Each block becomes a TurnoutElement
        /// with position and azimuth from its insertion data, a progressive measured on the
        /// alignment, its name from the TURNOUT attribute, and optionally elevation and slope from
        /// the profile. Returns 0 when there is no alignment or when one block is given, and
        /// otherwise whatever GetTurnoutIDS returns.
        /// </summary>
        public int LoadTurnoutsFromDrawing(IBlockRefIDMgd singleElement = null, bool loadProfileData = false)
        {
            if (trac == null)
            {
                return (0);
            }
            int result = 0;

            // recupero il profilo e il piano altimetrico
            if (loadProfileData && polProf != null)
            {
                // The profile object is built from the polyline copy and given the alignment's
                // profile frame. It is used for each block below and then released at the end.
                IProfiloFactoryMgd profFactory = IProfiloFactoryMgd.getFactory((int)EngineeringMixClass.PROFILOCOLLECTIONMGD);
                prof = (IProfilo)profFactory.getProfilo((int)EngineeringMixClass.PROFILOMGD);
                IEntityIDMgd profIdEnt = null;
                polProf.GetEntityId(ref profIdEnt);
                prof.caricaDaId(profIdEnt);
                prof.setCartiglio(trac.getCartiglioProfilo());
            }

            // Cleared even in single-element mode, so a single reload leaves AlignmentTurnouts
            // empty.
            AlignmentTurnouts.Clear();
            turnoutAlignmentEntIDS = new CADDatoArrayMgd();
            if (singleElement != null)
            {
                turnoutAlignmentEntIDS.Add(0, singleElement);
            }
            else
            {
                // The only place that sets result, so in single-element mode the method always
                // returns 0.
                result = CadHelper.GetTurnoutIDS(nomeInternoTracciato, turnoutAlignmentEntIDS);
            }

            foreach (CADDatoArrayMgd.CADDato selId in turnoutAlignmentEntIDS)
            {
                IBlockRefIDMgd selBlkId = selId.GetEntityID() as IBlockRefIDMgd;
                if (selBlkId != null)
                {

                    CADDatoArrayMgd xDataMat = new CADDatoArrayMgd();
                    // Relies on the block carrying turnout extended data, because positions 2, 3
                    // and 5 are read without a count check.
                    CadHelper.GetTurnoutXDATA(selBlkId, xDataMat);

                    // leggo il codice di routing
                    string matCode = xDataMat[(int)TURNOUT_XDCODE.CDRELDIR].GetStringa();

                    // creo un turnout con la inserted blockreference
                    string blkName = CadHelper.GetBlockName(selBlkId);

                    string dwgPath = "";
                    if (blkName.ToUpper().EndsWith("_BACK"))
                    {
                        // Rebuilds the library path from pathcd plus the stored relative folder.
                        // For example, "<cd>\" + "Rail\Turnouts\M" + "\" + "S60U_170_012_SX.dwg".
                        // For a "_BACK" block the name is upper-cased with the suffix removed, so
                        // the forward file is looked up.
                        dwgPath = pathcd + matCode + Path.DirectorySeparatorChar + blkName.ToUpper().Replace("_BACK", "") + ".dwg";
                    }
                    else
                    {
                        dwgPath = pathcd + matCode + Path.DirectorySeparatorChar + blkName + ".dwg";
                    }
                    TurnoutElement tout = null;
                    if (File.Exists(dwgPath))
                    {
                        // When the file exists, type, side, radius and model come from parsing its
                        // name. The progressive 0 is replaced further down.
                        tout = new TurnoutElement(new TurnoutDwgFile(dwgPath), 0);
                    }
                    else
                    {
                        // Without the file, only the folder and the block name are kept. The name
                        // stays as read, including any "_BACK" suffix, and DwgPath stays empty, so
                        // drawing later looks the block up by name.
                        tout = new TurnoutElement(0);
                        tout.DwgFile.DwgCDRelativeFolder = matCode;
                        tout.DwgFile.DwgName = blkName;
                    }

                    // The stored direction and length take precedence over any defaults set when
                    // the file name was parsed.
                    tout.DwgFile.TurnoutDir = xDataMat[(int)TURNOUT_XDCODE.DIR].GetIntero();
                    tout.DwgFile.TurnoutLength = xDataMat[(int)TURNOUT_XDCODE.LUNGHEZZA].GetDouble();

                    double prog = 0;
                    double az = 0;

                    CADDatoArrayMgd insPointAz = new CADDatoArrayMgd();
                    insPointAz.Add(CADDefine.TR_INSERTIONPOINT);
                    insPointAz.Add(CADDefine.TR_INSERTIONANGLE);
                    selBlkId.GetDato(insPointAz);
                    Point3DMgd insPoint = insPointAz[0].GetPunto();
                    az = insPointAz[1].GetDouble();

                    // The progressive is measured again from the insertion point on the alignment,
                    // so the PROGRESSIVA stored in the extended data is not read here.
                    trac.getDatiSuPunto(insPoint, ref prog);

                    tout.Point = insPoint;
                    tout.Azimuth = az;
                    tout.Progressiva = prog;

                    CADDatoArrayMgd atcIdDato = new CADDatoArrayMgd();
                    atcIdDato.Add(CADDefine.TR_TAG);
                    // The turnout name is the value of the TURNOUT attribute, read through its
                    // tag.
                    selBlkId.GetAttribute("TURNOUT", atcIdDato);
                    tout.Nome = atcIdDato[0].GetStringa();

                    // recupero dati verticali
                    if (loadProfileData && prof != null)
                    {
                        // Elevation and slope are sampled at the progressive just computed.
                        // HasProfileData marks that these fields hold values.
                        DatoMgd quotaAsseDato = new DatoMgd((int)EngineeringPrincipiClass.QUOTAASSE);
                        prof.getDato(tout.Progressiva, quotaAsseDato);
                        tout.ProfileElevation = quotaAsseDato.reale;

                        DatoMgd slopeAsseDato = new DatoMgd((int)EngineeringPrincipiClass.PENDENZA);
                        prof.getDato(tout.Progressiva, slopeAsseDato);
                        tout.ProfileSlope = slopeAsseDato.reale;

                        tout.HasProfileData = true;
                    }

                    if (singleElement == null)
                    {
                        AlignmentTurnouts.Add(tout);
                    }
                    else
                    {
                        SingleTurnout = tout;
                    }

                }
            }
            if (loadProfileData && prof != null) prof.liberaPtr();
            return result;
        }

        /// <summary>
        /// Does nothing without an alignment. When the element has no point yet, its point and
        /// azimuth are taken from the alignment at its progressive, and the other two outputs of
        /// getDatiAProg are dropped. An element that already has a point is added as it is.
        /// </summary>
        public void AddTurnoutElement(TurnoutElement el)
        {
            if (trac == null)
            {
                return;
            }
            if (el.Point == null)
            {
                Point3DMgd az0Point = new Point3DMgd();
                Point3DMgd azPoint = new Point3DMgd();
                double prog = 0;
                double az = 0;
                trac.getDatiAProg(el.Progressiva, az0Point, ref az, azPoint, ref prog);

                el.Point = az0Point;
                el.Azimuth = az;
            }
            AlignmentTurnouts.Add(el);
        }

        /// <summary>
        /// Deletes the blocks collected by the last LoadTurnoutsFromDrawing, then inserts one block
        /// per entry in AlignmentTurnouts and writes its extended data. Entries added by
        /// AddTurnoutElement are drawn too, but they are not deleted on a later call unless a
        /// reload picks them up.
        /// </summary>
        public void DrawTurnouts()
        {
            CadHelper.DeleteTurnoutBlockReferences(turnoutAlignmentEntIDS);
            foreach (TurnoutElement tout in AlignmentTurnouts)
            {
                string defPath = "";
                ITableRecordIDMgd blkRecId = null;
                // With a file path the block comes from the file, the "_Back" one for a nonzero
                // direction when it exists. Otherwise an existing block definition with the same
                // name is reused.
                if (tout.DwgFile.DwgPath.Length > 0)
                {
                    defPath = tout.DwgFile.TurnoutDir != (int)TURNOUT_DIR.AVANTI && File.Exists(tout.DwgFile.DwgPathBack) ? tout.DwgFile.DwgPathBack : tout.DwgFile.DwgPath;
                }
                else
                {
                    CadHelper.GetBlockTableRecordId(out blkRecId, tout.DwgFile.DwgName);
                }
                // Exactly one of defPath and blkRecId is set: a file path when the turnout has
                // one, and otherwise the id of an existing block definition found by name, which
                // may be null.
                IBlockRefIDMgd materialBlkId = CadHelper.DrawTurnoutBlockReference(defPath, tout.Nome, tout.Point, tout.Azimuth, blkRecId);
                if (materialBlkId != null)
                {
                    // Written only when a block was created. It stores the values that
                    // LoadTurnoutsFromDrawing reads back, including the relative folder used to
                    // rebuild the file path.
                    CadHelper.SetTurnoutXDATA(materialBlkId, nomeInternoTracciato, tout.DwgFile.DwgCDRelativeFolder, tout.DwgFile.TurnoutDir, tout.Progressiva, tout.DwgFile.TurnoutLength);
                }
            }
        }

        /// <summary>
        /// Optionally deletes a previous block, then draws SingleTurnout. Returns the result of
        /// SetTurnoutXDATA, or -1 when no block was created.
        /// </summary>
        public int DrawSingleTurnout(IBlockRefIDMgd toDelete = null)
        {
            if (toDelete != null) CadHelper.DeleteSingleTurnoutBlockReference(toDelete);

            string defPath = "";
            ITableRecordIDMgd blkRecId = null;
            // With a file path, a reversed turnout uses the "_Back" file if it exists and falls
            // back to the forward file otherwise.
            if (SingleTurnout.DwgFile.DwgPath.Length > 0)
            {
                if (SingleTurnout.DwgFile.TurnoutDir == (int)TURNOUT_DIR.AVANTI)
                {
                    defPath = SingleTurnout.DwgFile.DwgPath;
                }
                else
                {
                    defPath = SingleTurnout.DwgFile.DwgPathBack;
                    if (!File.Exists(defPath))
                    {
                        defPath = SingleTurnout.DwgFile.DwgPath;
                    }
                }
            }
            else
            {
                if (SingleTurnout.DwgFile.TurnoutDir == (int)TURNOUT_DIR.AVANTI)
                {
                    CadHelper.GetBlockTableRecordId(out blkRecId, SingleTurnout.DwgFile.DwgName);
                }
                else
                {
                    // Without a file path, DwgPathBack is null for a parameterless-constructed
                    // file. File.Exists(null) is false, so the forward block name is used.
                    if (File.Exists(SingleTurnout.DwgFile.DwgPathBack))
                    {
                        CadHelper.GetBlockTableRecordId(out blkRecId, SingleTurnout.DwgFile.DwgNameBack);
                    }
                    else
                    {
                        CadHelper.GetBlockTableRecordId(out blkRecId, SingleTurnout.DwgFile.DwgName);
                    }
                }
            }

            IBlockRefIDMgd materialBlkId = CadHelper.DrawTurnoutBlockReference(defPath, SingleTurnout.Nome, SingleTurnout.Point, SingleTurnout.Azimuth, blkRecId);
            if (materialBlkId != null)
            {
                return CadHelper.SetTurnoutXDATA(materialBlkId, nomeInternoTracciato, SingleTurnout.DwgFile.DwgCDRelativeFolder, SingleTurnout.DwgFile.TurnoutDir, SingleTurnout.Progressiva, SingleTurnout.DwgFile.TurnoutLength);
            }
            return (-1);
        }

        /// <summary>
        /// Returns null for an unknown key. Otherwise it returns the model strings of the files
        /// that match both type and side, in ascending radius order, which may be an empty list.
        /// </summary>
        public List<string> GetTurnoutDwgModels(string key, int tipo, int lato)
        {
            if (!TurnoutDwg.ContainsKey(key))
            {
                return null;
            }

            // For example, under a key with files S60U_250_012_SX and S60U_170_012_SX, tipo
            // SEMPLICE and lato SX give ["S60U/170/0.12", "S60U/250/0.12"].
            List<string> listaModels = TurnoutDwg[key].Where(t => t.TurnoutType == tipo && t.TurnoutSide == lato)
                .OrderBy(t => t.TurnoutRadius).Select(u => u.TurnoutModel).ToList();

            return listaModels;
        }

        /// <summary>
        /// Builds display lines for a known model: radius, tangent, length and speed, in that
        /// order. As a side effect it sets to.TurnoutLength. For any other key or model it returns
        /// an empty list and leaves the length unchanged.
        /// </summary>
        public List<string> GetTurnoutDwgInfos(string key, TurnoutDwgFile to)
        {
            List<string> data = new List<string>();
            // Only this one key has a table. Every other material key gets no lines.
            if (key == "RFI")
            {
                // Model strings are matched exactly as TurnoutDwgFile builds them, so
                // "S60U_170_012_SX" matches here as "S60U/170/0.12".
                if (to.TurnoutModel == "S60U/170/0.12")
                {
                    data.Add("R: 170 m");
                    data.Add("Tan: 0.12");
                    // SM has its own length, shown as an empty line and stored as 0
                    // where the table has no value. This keeps four entries per known model.
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 25.082 m");
                        to.TurnoutLength = 25.0822;
                    }
                    else
                    {
                        data.Add("L: 25.056 m");
                        to.TurnoutLength = 25.0556;
                    }
                    data.Add("V: 30 km/h");
                }
                else if (to.TurnoutModel == "S60U/250/0.12")
                {
                    data.Add("R: 250 m");
                    data.Add("T: 0.12");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 29.837 m");
                        to.TurnoutLength = 29.8374;
                    }
                    else
                    {
                        data.Add("L: 29.811 m");
                        to.TurnoutLength = 29.8109;
                    }
                    data.Add("V: 30 km/h");
                }
                else if (to.TurnoutModel == "S60U/250/0.092")
                {
                    data.Add("R: 250 m");
                    data.Add("T: 0.092");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 30.853 m");
                        to.TurnoutLength = 30.8537;
                    }
                    else
                    {
                        data.Add("L: 30.824 m");
                        to.TurnoutLength = 30.8243;
                    }
                    data.Add("V: 30 km/h");
                }
                else if (to.TurnoutModel == "S60U/400/0.094")
                {
                    data.Add("R: 400 m");
                    data.Add("T: 0.094");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 38.019 m");
                        to.TurnoutLength = 38.0196;
                    }
                    else
                    {
                        data.Add("");
                        to.TurnoutLength = 0;
                    }
                    data.Add("V: 60 km/h");
                }
                else if (to.TurnoutModel == "S60U/400/0.074")
                {
                    data.Add("R: 400 m");
                    data.Add("T: 0.074");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 39.082 m");
                        to.TurnoutLength = 39.0826;
                    }
                    else
                    {
                        data.Add("");
                        to.TurnoutLength = 0;
                    }
                    data.Add("V: 60 km/h");
                }
                else if (to.TurnoutModel == "S60U/400/0.074/CM")
                {
                    data.Add("R: 400 m");
                    data.Add("T: 0.074");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 42.100 m");
                        to.TurnoutLength = 42.1;
                    }
                    else
                    {
                        data.Add("");
                        to.TurnoutLength = 0;
                    }
                    data.Add("V: 60 km/h");
                }
                else if (to.TurnoutModel == "S60U/1200/0.040")
                {
                    data.Add("R: 1200 m");
                    data.Add("T: 0.040");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 73.668 m");
                        to.TurnoutLength = 73.668;
                    }
                    else
                    {
                        data.Add("");
                        to.TurnoutLength = 0;
                    }
                    data.Add("V: 100 km/h");
                }
                else if (to.TurnoutModel == "S60U/1200/0.055")
                {
                    data.Add("R: 1200 m");
                    data.Add("T: 0.055");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 69.000 m");
                        to.TurnoutLength = 69;
                    }
                    else
                    {
                        data.Add("L: 68.986 m");
                        to.TurnoutLength = 68.9860;
                    }
                    data.Add("V: 60 km/h");
                }
                else if (to.TurnoutModel == "S60U/3000/0.022")
                {
                    data.Add("R: 3000 m");
                    data.Add("T: 0.022");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 132.000 m");
                        to.TurnoutLength = 132.000;
                    }
                    else
                    {
                        data.Add("");
                        to.TurnoutLength = 0;
                    }
                    data.Add("V: 160 km/h");
                }
                else if (to.TurnoutModel == "S60U/3000/0.026")
                {
                    data.Add("R: 3000 m");
                    data.Add("T: 0.026");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 132.000 m");
                        to.TurnoutLength = 132.000;
                    }
                    else
                    {
                        data.Add("");
                        to.TurnoutLength = 0;
                    }
                    data.Add("V: 160 km/h");
                }
                else if (to.TurnoutModel == "S60U/3000/0.034")
                {
                    data.Add("R: 3000 m");
                    data.Add("T: 0.034");
                    if (to.TurnoutSide != (int)TURNOUT_SIDE.SM)
                    {
                        data.Add("L: 109.000 m");
                        to.TurnoutLength = 109;
                    }
                    else
                    {
                        data.Add("L: 108.992 m");
                        to.TurnoutLength = 108.992;
                    }
                    data.Add("V: 160 km/h");
                }
                else if (to.TurnoutModel == "I60U/170/0.12")
                {
                    data.Add("R: 170 m");
                    data.Add("T: 0.12");
                    data.Add("L: 29.837 m");
                    data.Add("V: 30 km/h");
                    to.TurnoutLength = 29.8374;
                }
                else if (to.TurnoutModel == "I60U/0/0.12")
                {
                    data.Add("R: -");
                    data.Add("T: 0.12");
                    data.Add("L: 29.784 m");
                    data.Add("V: -");
                    to.TurnoutLength = 29.7842;
                }
                else if (to.TurnoutModel == "I60U/0/0.243")
                {
                    data.Add("R: -");
                    data.Add("T: 0.243");
                    data.Add("L: 17.328 m");
                    data.Add("V: -");
                    to.TurnoutLength = 17.3275;
                }
                else if (to.TurnoutModel == "ING60U/170/0.12")
                {
                    data.Add("R: 170 m");
                    data.Add("T: 0.12");
                    data.Add("L: 29.784 m");
                    data.Add("V: -");
                    to.TurnoutLength = 29.7842;
                }
            }
            return data;
        }

        /// <summary>
        /// Moves a turnout block back onto the alignment. The insertion point is either projected
        /// from its current position or, with forceProg, taken from the progressive stored in its
        /// extended data. It then sets the block's point and angle, moves the TURNOUT attribute so
        /// it keeps its offset relative to the block, and with forceProg false stores the new
        /// progressive.
        /// </summary>
        public void UpdateTurnoutElement(IEntityIDMgd id, bool forceProg = false)
        {
            IBlockRefIDMgd blkId = null;
            if (id is IBlockRefIDMgd)
            {
                blkId = id as IBlockRefIDMgd;
            }
            else
            {
                // Any other entity id is turned into a block reference through its handle in the
                // current database. If that lookup fails, blkId stays null and nothing changes.
                IDatabaseMgd db = null;
                string handleId = "";
                id.GetAsciiHandle(ref handleId);

                IGeneralUtilsMgd gu = CADFactory.GetGeneralUtils();
                gu.GetCurDb(out db);
                db.GetEntityID(ref blkId, handleId);
            }

            if (blkId != null)
            {
                // The direction is read before the block is modified. A backward turnout is turned
                // by half a turn from the alignment's direction, as when it is placed.
                int dir = (int)GetDatoFromId(TURNOUT_XDCODE.DIR, blkId);

                // recupero coordinate e angolo di inserimento
                CADDatoArrayMgd readDati = new CADDatoArrayMgd();
                readDati.Add(CADDefine.TR_INSERTIONPOINT);
                readDati.Add(CADDefine.TR_INSERTIONANGLE);
                blkId.GetDato(readDati);
                Point3DMgd curPoint = readDati[0].GetPunto();
                // The old point and angle are kept so the attribute's offset can be rotated by the
                // change in angle.
                double insAngle = readDati[1].GetDouble();

                double prog = 0;
                double azimuth = 0;
                Point3DMgd az0PointProgetto = null;

                // se non è un update forzato ricavo sulla linea di progetto i punti di inserimento
                // altrimenti utilizzo la progressiva precedentemente salvata
                if (!forceProg)
                {
                    CadHelper.SelectAlignmentPositionData(curPoint, trac, "", ref prog, ref azimuth, out az0PointProgetto);
                }
                else
                {
                    // Assumes the block has a stored progressive. The boxed value is a double, so
                    // this cast matches it.
                    prog = (double)GetDatoFromId(TURNOUT_XDCODE.PROGRESSIVA, blkId);
                    CadHelper.GetAlignmentPositionDataAProg(prog, trac, out az0PointProgetto, ref azimuth);
                }
                if (dir != (int)TURNOUT_DIR.AVANTI) azimuth += Math.PI;

                // When no point on the alignment is found, the block is left untouched.
                if (az0PointProgetto != null)
                {
                    // Every path out of this block calls LockCurDoc(false) after this, including
                    // the early return below.
                    CADFactory.GetGeneralUtils().LockCurDoc(true);
                    readDati = new CADDatoArrayMgd();
                    readDati.Add(CADDefine.TR_INSERTIONPOINT, az0PointProgetto);
                    readDati.Add(CADDefine.TR_INSERTIONANGLE, azimuth);
                    blkId.SetDato(readDati);

                    // recupero posizione punti d'inserimento etichette
                    CADDatoArrayMgd atcIdDato = new CADDatoArrayMgd();
                    atcIdDato.Add(CADDefine.TR_INSERTIONPOINT);
                    if (blkId.GetAttribute("TURNOUT", atcIdDato) == 0)
                    {
                        // By this point the block's point and angle have already been written, so
                        // only the attribute move and the progressive update are skipped.
                        CADFactory.GetGeneralUtils().LockCurDoc(false);
                        return;
                    }

                    Point3DMgd oldPointProgetto = atcIdDato[0].GetPunto();

                    Point3DMgd newPointProgetto = new Point3DMgd();
                    // Rotates the attribute's offset from the old insertion point by the change in
                    // angle. For example, an old point (0,0), an attribute at (1,0), insAngle 0, a
                    // new azimuth of π/2 and a new point (10,10) give distance 1 and angle 0 then
                    // π/2, so the attribute moves to (10,11).
                    double pcDistance = Math.Sqrt(Math.Pow(oldPointProgetto.x - curPoint.x, 2) + Math.Pow(oldPointProgetto.y - curPoint.y, 2));
                    double diffY = oldPointProgetto.y - curPoint.y;
                    double diffX = oldPointProgetto.x - curPoint.x;
                    double angleRad = Math.Atan2(diffY, diffX);
                    angleRad = angleRad + (azimuth - insAngle);
                    newPointProgetto.x = az0PointProgetto.x + pcDistance * Math.Cos(angleRad);
                    newPointProgetto.y = az0PointProgetto.y + pcDistance * Math.Sin(angleRad);

                    CADDatoArrayMgd setAtt = new CADDatoArrayMgd();
                    setAtt.Add(CADDefine.TR_INSERTIONANGLE, azimuth);
                    setAtt.Add(CADDefine.TR_INSERTIONPOINT, newPointProgetto);
                    blkId.SetAttribute("TURNOUT", setAtt);

                    // aggiorno progressiva
                    if (!forceProg)
                    {
                        // The whole array is read again and written back so that only PROGRESSIVA
                        // changes. In forced mode the stored value is already prog.
                        CADDatoArrayMgd xData = new CADDatoArrayMgd();
                        CadHelper.GetTurnoutXDATA(blkId, xData);
                        xData[(int)TURNOUT_XDCODE.PROGRESSIVA].Set(prog);
                        blkId.SetXData(xData);
                    }
                    CADFactory.GetGeneralUtils().LockCurDoc(false);
                }
            }
        }

        /// <summary>
        /// Returns the boxed value: a string for NITRAC and CDRELDIR, an int for DIR, and a double
        /// for PROGRESSIVA and LUNGHEZZA. Callers have to cast to that exact type, since unboxing
        /// to another numeric type throws. Returns null for a null id or an unlisted code.
        /// </summary>
        public object GetDatoFromId(TURNOUT_XDCODE code, IEntityIDMgd id)
        {
            if (id == null)
            {
                return null;
            }

            CADDatoArrayMgd matXData = new CADDatoArrayMgd();
            CadHelper.GetTurnoutXDATA(id, matXData);
            switch (code)
            {
                case TURNOUT_XDCODE.NITRAC:
                    return (matXData[(int)TURNOUT_XDCODE.NITRAC].GetStringa());
                case TURNOUT_XDCODE.CDRELDIR:
                    return (matXData[(int)TURNOUT_XDCODE.CDRELDIR].GetStringa());
                case TURNOUT_XDCODE.DIR:
                    return (matXData[(int)TURNOUT_XDCODE.DIR].GetIntero());
                case TURNOUT_XDCODE.PROGRESSIVA:
                    return (matXData[(int)TURNOUT_XDCODE.PROGRESSIVA].GetDouble());
                case TURNOUT_XDCODE.LUNGHEZZA:
                    return (matXData[(int)TURNOUT_XDCODE.LUNGHEZZA].GetDouble());
                default:
                    break;
            }
            return (null);
        }

    }


    /// <summary>
    /// Describes one turnout drawing. The path constructor derives the "_Back" companion path and
    /// name, and parses type, side, radius, tangent and model string from the file name, with
    /// thumbnails picked from the type and side.
    /// </summary>
    public class TurnoutDwgFile
    {
        public string DwgPath { get; set; }
        public string DwgPathBack { get; set; }
        public string DwgCDRelativeFolder { get; set; }
        public string DwgName { get; set; }
        public string DwgNameBack { get; set; }
        public System.Drawing.Bitmap DwgThumb { get; set; }
        public System.Drawing.Bitmap DwgThumbBack { get; set; }
        public int TurnoutType { get; set; }
        public int TurnoutSide { get; set; }
        public int TurnoutDir { get; set; }
        public string TurnoutModel { get; set; }
        public double TurnoutRadius { get; set; }
        public double TurnoutTangent { get; set; }
        public string TurnoutPrefix { get; set; }
        public double TurnoutLength { get; set; }

        /// <summary>
        /// Returns the last folder of DwgCDRelativeFolder. For example, "Rail\Turnouts\M" gives
        /// "M", and a value with no separator past the first character gives "".
        /// </summary>
        public string GetCategory()
        {
            string category = "";
            int relDirPos = this.DwgCDRelativeFolder.LastIndexOf(Path.DirectorySeparatorChar);
            if (relDirPos > 0)
            {
                category = this.DwgCDRelativeFolder.Substring(relDirPos + 1);
            }
            return category;
        }


        /// <summary>
        /// DwgPathBack and DwgNameBack stay null here, and TurnoutLength stays 0.
        /// </summary>
        public TurnoutDwgFile()
        {
            DwgPath = "";
            DwgName = "";
            DwgCDRelativeFolder = "";
            DwgThumb = null;
            TurnoutType = (int)TurnoutManager.TURNOUT_TYPE.SEMPLICE;
            TurnoutSide = (int)TurnoutManager.TURNOUT_SIDE.SX;
            TurnoutDir = (int)TurnoutManager.TURNOUT_DIR.AVANTI;
            TurnoutModel = "";
        }

        public TurnoutDwgFile(string dwgpath)
        {
            DwgPath = dwgpath;
            // For "<cd>\Rail\Turnouts\M\S60U_170_012_SX.dwg", the relative folder is
            // "Rail\Turnouts\M". That folder is left unset when "Rail" plus a separator is not
            // found after the first character.
            int idxCd = dwgpath.LastIndexOf("Rail" + Path.DirectorySeparatorChar);
            int idxDwgPath = dwgpath.LastIndexOf(Path.DirectorySeparatorChar);
            if (idxCd > 0 && idxDwgPath > idxCd)
            {
                DwgCDRelativeFolder = dwgpath.Substring(idxCd, idxDwgPath - idxCd);
            }
            DwgName = Path.GetFileNameWithoutExtension(dwgpath);
            // The companion file sits in a "Back" subfolder next to the forward file, for example
            // "...\M\Back\S60U_170_012_SX_Back.dwg".
            DwgPathBack = Path.Combine(dwgpath.Substring(0, idxDwgPath), "Back", DwgName + "_Back.dwg");
            DwgNameBack = DwgName + "_Back";

            // determino se è semplice
            if (DwgName.ToUpper().StartsWith("S"))
            {
                TurnoutType = (int)TurnoutManager.TURNOUT_TYPE.SEMPLICE;
            }
            else if (DwgName.ToUpper().StartsWith("I"))
            {
                TurnoutType = (int)TurnoutManager.TURNOUT_TYPE.INTERSEZIONE;
            }
            else
            {
                TurnoutType = (int)TurnoutManager.TURNOUT_TYPE.SEMPLICE;
            }

            // The side comes from the ending of the upper-cased name, such as "...SX" or "...DX",
            // and any other ending gives NS.
            if (DwgName.ToUpper().EndsWith("SX"))
            {
                TurnoutSide = (int)TurnoutManager.TURNOUT_SIDE.SX;
            }
            else if (DwgName.ToUpper().EndsWith("DX"))
            {
                TurnoutSide = (int)TurnoutManager.TURNOUT_SIDE.DX;
            }
            else if (DwgName.ToUpper().EndsWith("SM"))
            {
                TurnoutSide = (int)TurnoutManager.TURNOUT_SIDE.SM;
            }
            else
            {
                TurnoutSide = (int)TurnoutManager.TURNOUT_SIDE.NS;
            }

            // Names with at least four underscore-separated parts are parsed. For example,
            // "S60U_170_012_SX" gives prefix "S60U", radius 170 and tangent 0.12.
            string[] datiTurnout = DwgName.Split(new[] { '_' });
            if (datiTurnout.Length >= 4)
            {
                TurnoutPrefix = datiTurnout[0];

                double val;
                // The radius is parsed in the current culture, while the tangent below uses the
                // invariant culture. A part that does not parse gives 0.
                if (double.TryParse(datiTurnout[1], out val))
                {
                    TurnoutRadius = val;
                }
                else
                {
                    TurnoutRadius = 0;
                }

                // A decimal point goes after the first digit, so "012" becomes "0.12" and "0074"
                // becomes "0.074". This third part must not be empty, or Insert throws.
                datiTurnout[2] = datiTurnout[2].Insert(1, ".");
                if (double.TryParse(datiTurnout[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out val))
                {
                    TurnoutTangent = val;
                }
                else
                {
                    TurnoutTangent = 0;
                }
                string modelSuffix = "";
                if (datiTurnout.Length > 4)
                {
                    // The middle parts between the tangent and the last part are appended. For
                    // example, "S60U_400_0074_CM_SX" gives "S60U/400/0.074/CM". The last part, the
                    // side, never enters the model string.
                    for (int j = 3; j < datiTurnout.Length - 1; j++)
                    {
                        modelSuffix += "/" + datiTurnout[j];
                    }
                }
                TurnoutModel = datiTurnout[0] + "/" + datiTurnout[1] + "/" + datiTurnout[2] + modelSuffix;
            }
            else
            {
                // A name with fewer parts is used whole as the model, so it never matches the
                // table in GetTurnoutDwgInfos.
                TurnoutModel = DwgName;
                TurnoutRadius = 0;
                TurnoutTangent = 0;
                TurnoutPrefix = "";
            }

            // Simple turnouts with side DX, SX or SM get both a forward and a back thumbnail, and
            // NS gets none. Intersections never get a back thumbnail, and NS uses the ING image
            // only when the prefix starts with "ING".
            if (TurnoutType == (int)TurnoutManager.TURNOUT_TYPE.SEMPLICE)
            {
                if (TurnoutSide == (int)TurnoutManager.TURNOUT_SIDE.DX)
                {
                    DwgThumb = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.S_DX)));
                    DwgThumbBack = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.S_DX_Back)));
                }
                else if (TurnoutSide == (int)TurnoutManager.TURNOUT_SIDE.SX)
                {
                    DwgThumb = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.S_SX)));
                    DwgThumbBack = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.S_SX_Back)));
                }
                else if (TurnoutSide == (int)TurnoutManager.TURNOUT_SIDE.SM)
                {
                    DwgThumb = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.S_SM)));
                    DwgThumbBack = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.S_SM_Back)));
                }
            }
            else if (TurnoutType == (int)TurnoutManager.TURNOUT_TYPE.INTERSEZIONE)
            {
                if (TurnoutSide == (int)TurnoutManager.TURNOUT_SIDE.DX)
                {
                    DwgThumb = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.I_DX)));
                }
                else if (TurnoutSide == (int)TurnoutManager.TURNOUT_SIDE.SX)
                {
                    DwgThumb = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.I_SX)));
                }
                else if (TurnoutSide == (int)TurnoutManager.TURNOUT_SIDE.NS && TurnoutPrefix.StartsWith("ING"))
                {
                    DwgThumb = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.ING_NS)));
                }
                else
                {
                    DwgThumb = (System.Drawing.Bitmap)(System.Drawing.Image.FromStream(new System.IO.MemoryStream(CdTurnout.Properties.Resources.I_NS)));
                }
            }

        }

    }

    /// <summary>
    /// A turnout placed on the alignment: its progressive, plan point and azimuth, optional profile
    /// values, and the drawing it is drawn from. Neither constructor leaves DwgFile null.
    /// </summary>
    public class TurnoutElement
    {
        public string Nome { get; set; } = "";
        public double Progressiva { get; set; }
        public double Azimuth { get; set; }
        public double ProfileElevation { get; set; }
        public double ProfileSlope { get; set; }
        public bool HasProfileData { get; set; }
        public Point3DMgd Point { get; set; }
        public TurnoutDwgFile DwgFile { get; set; }
        public TurnoutElement(double prog)
        {
            DwgFile = new TurnoutDwgFile();
            Progressiva = prog;
        }
        public TurnoutElement(TurnoutDwgFile dwgFile, double prog)
        {
            DwgFile = dwgFile;
            Progressiva = prog;
        }

    }
}
