/*
 * Runs the add and edit commands for a railway turnout block linked to a rail alignment, and
 * handles the update callback when a turnout or an alignment changes. Adding selects a railway
 * alignment, picks a position on it, creates a turnout in a TurnoutManager, lets FormTurnout set
 * its parameters and then draws it. Editing starts from a selected block reference instead: it
 * reads the block's turnout xdata, finds the linked alignment by the internal name stored there,
 * and loads that turnout into the manager before the same form-and-draw steps. Once an alignment
 * object is held, every later exit releases it with liberaPtr.
 */
using Quatania.CDTranslatorMgd;
using Quatania.CADInterfaceMgd;
using Quatania.GenericDatoMgd;
using Quatania.CDEngineeringMix.Tracciato;
using Quatania.CADFactoryMgd;

namespace CdTurnout
{
    /// <summary>
    /// The constructor runs the whole command at once, so AddTurnout and EditTurnout only create an
    /// instance and drop it.
    /// </summary>
    public class CdTurnoutCommand
    {
        /// <summary>
        /// Values are cast to int for the constructor: ADD is 0 and EDIT is 1.
        /// </summary>
        enum COMMAND { ADD, EDIT };
        /// <summary>
        /// Filled by SelectRailAlignment in the add path only; the edit path uses its own local
        /// alignment.
        /// </summary>
        ITracciato tr = null;
        /// <summary>
        /// Field initializers run before the constructor body, so the message dictionary is ready
        /// when the constructor starts the command.
        /// </summary>
        IDizionarioMgd diz = IDizionarioFactoryMgd.getFactory().getDizionario("cdturnout.dll") as IDizionarioMgd;

        public static void AddTurnout()
        {
            new CdTurnoutCommand((int)COMMAND.ADD);
        }

        public static void EditTurnout()
        {
            new CdTurnoutCommand((int)COMMAND.EDIT);
        }

        public CdTurnoutCommand(int command)
        {
            // Any other value does nothing.
            if (command == (int)COMMAND.ADD) CdTurnout();
            else if (command == (int)COMMAND.EDIT) CdTurnoutEdit();
        }

        public void CdTurnout()
        {
            /** check initialization **/
            if (!CADFactory.GetGeneralUtils().IsCDInizializzato()) return;

            // The program root path is passed to TurnoutManager, which loads the turnout resources
            // from it.
            string cdPath = CADFactory.GetGeneralUtils().GetCDPath();

            /** select the railway to connect **/
            if(CadHelper.SelectRailAlignment(out tr, diz.TrMsg("Seleziona tracciato: "),
                diz.TrMsg("Il tracciato non è di tipo FERROVIARIO!")) == 0) return;

            /** select the position **/
            string customPrompt = diz.TrMsg("\nSelezionare il punto di inserimento dello scambio...");
            Point3DMgd point = null;
            double prog = 0.0;
            double az = 0.0;
            // prog and az are filled by reference with the picked progressive and azimuth. A
            // result of zero or less ends the command, but the alignment is already held, so it is
            // released first.
            if(CadHelper.SelectAlignmentPositionData(null, tr, customPrompt, ref prog, ref az, out point) <= 0)
            {
                tr.liberaPtr();
                return;
            }

            /** dwg file turnout management **/
            TurnoutManager toMgr = new TurnoutManager(cdPath, tr);
            
            // A result of 0 is reported as a missing turnouts folder.
            if(toMgr.LoadTurnoutResources() == 0)
            {
                System.Windows.Forms.MessageBox.Show(diz.TrMsg("Cartella degli scambi non trovata!"),
                    "CIVIL Design", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                tr.liberaPtr();
                return;
            }

            /** create a new turnout element **/
            toMgr.CreatSingleTurnout(prog, az, point);

            /** form for parameters setting **/
            FormTurnout fc = new FormTurnout(diz, toMgr, false);
            // FormTurnout works directly on toMgr.SingleTurnout, so after OK the manager draws the
            // values set in the form. Passing null draws a new block, and -1 signals failure.
            if (fc.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                /** draw the turnout **/
                if (toMgr.DrawSingleTurnout(null) == -1)
                {
                    System.Windows.Forms.MessageBox.Show(diz.TrMsg(
                        "Impossibile disegnare lo scambio.\nPotrebbe mancare il file o l'attributo \"TURNOUT\" per il nome del blocco"), "CIVIL Design");
                }
            }

            // Reached whether the dialog was confirmed or cancelled.
            tr.liberaPtr();
        }

        public void CdTurnoutEdit()
        {
            /** check initialization **/
            if (!CADFactory.GetGeneralUtils().IsCDInizializzato()) return;

            string cdPath = CADFactory.GetGeneralUtils().GetCDPath();

            /** select the turnout to modify **/
            string customPrompt = diz.TrMsg("\nSelezionare uno scambio ferroviario...");
            IBlockRefIDMgd id = null;
            Point3DMgd pt = null;
            // No alignment is held yet at this point, so there is nothing to release.
            if(CADFactory.GetEntityUtils().SelBlockRef(customPrompt, out id, out pt) <= 0)
            {
                return;
            }

            /** get the xdata of the turnout **/
            CADDatoArrayMgd xd = new CADDatoArrayMgd();
            CadHelper.GetTurnoutXDATA(id, xd);
            // Empty xdata means the picked block carries no turnout data.
            if(xd.GetCount() == 0)
            {
                CADFactory.GetGeneralUtils().Prompt(
                    diz.TrMsg("\nOggetto non valido."));
                return;
            }
            
            /** get alignment **/
            ITracciato tr = null;
            // The turnout data holds the internal name of the linked alignment.
            CadHelper.GetTracciatoDaNomeInterno(xd[(int)TurnoutManager.TURNOUT_XDCODE.NITRAC].GetStringa(), out tr);
            if(tr == null)
            {
                CADFactory.GetGeneralUtils().Prompt(
                    diz.TrMsg("\nTracciato collegato non trovato."));
                return;
            }
            
            /** dwg file turnout management **/
            TurnoutManager toMgr = new TurnoutManager(cdPath, tr);
            // Must come before the form is built, because FormTurnout reads SingleTurnout and its
            // DwgFile in its constructor.
            toMgr.LoadTurnoutsFromDrawing(id, false);
            if(toMgr.LoadTurnoutResources() == 0)
            {
                System.Windows.Forms.MessageBox.Show(diz.TrMsg("Cartella degli scambi non trovata!"),
                    "CIVIL Design", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                tr.liberaPtr();
                return;
            }

            /** form for parameters setting **/
            FormTurnout fc = new FormTurnout(diz, toMgr, true);
            if (fc.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                /** draw the turnout **/
                if (toMgr.DrawSingleTurnout(id) == -1)
                {
                    System.Windows.Forms.MessageBox.Show(diz.TrMsg(
                        "Impossibile disegnare lo scambio.\nPotrebbe mancare l'attributo \"TURNOUT\" per il nome del blocco"), "CIVIL Design");
                }
            }

            tr.liberaPtr();
        }

        /// <summary>
        /// An empty nomeInternoTrac means the changed entity is a turnout block; flags 1 and 2
        /// recompute that turnout from its new placement. A non-empty name means an alignment
        /// changed, so every turnout linked to it is updated.
        /// </summary>
        public static void Update(IEntityIDMgd id, int flag, string cmdStr, string nomeInternoTrac)
        {
            if (nomeInternoTrac == "")
            {
                /** when a block is moved or rotated **/
                if (flag == 1 || flag == 2)
                {
                    /** get alignment **/
                    ITracciato tr = null;
                    CADDatoArrayMgd xd = new CADDatoArrayMgd();
                    CadHelper.GetTurnoutXDATA(id, xd);
                    if (xd.GetCount() == 0) return;
                    CadHelper.GetTracciatoDaNomeInterno(xd[(int)TurnoutManager.TURNOUT_XDCODE.NITRAC].GetStringa(), out tr);
                    if (tr == null) return;
                    
                    /** dwg file turnout management **/
                    TurnoutManager toMgr = new TurnoutManager(
                        CADFactory.GetGeneralUtils().GetCDPath(), tr);

                    /** update data and save XDATA **/
                    toMgr.UpdateTurnoutElement(id, false);
                    tr.liberaPtr();
                }
            }
            else
            {
                // When DynamicUpdate is off, alignment changes are ignored.
                if (!CadHelper.DynamicUpdate()) return;

                // A fresh alignment object is loaded from the changed entity id below, and only
                // when that id is valid.
                ITracciato tr = ITracciatoFactoryMgd.getFactory(0).getTracciato(0) as ITracciato;
                if (tr != null)
                {
                    /** update double link - activated after choose the command **/
                    if (id.IsValid())
                    {
                        tr.caricaDaId(id);
                        TurnoutManager toMgr = new TurnoutManager(
                            CADFactory.GetGeneralUtils().GetCDPath(), tr);

                        CADDatoArrayMgd ids = new CADDatoArrayMgd();
                        // Collects the entity ids of the turnouts linked to this alignment's
                        // internal name.
                        CadHelper.GetTurnoutIDS(toMgr.GetNomeInternoTracciato(), ids);

                        // update each turnout related to alignment
                        foreach (CADDatoArrayMgd.CADDato p in ids)
                        {
                            toMgr.UpdateTurnoutElement(p.GetEntityID(), true);
                        }
                    }
                    tr.liberaPtr();
                }
            }
        }
    }
}
