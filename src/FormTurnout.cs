/*
 * Shows a modal dialog that sets a turnout's name, category, type, side, direction, drawing model
 * and position. It edits the manager's SingleTurnout in place. Categories are the keys of the
 * manager's TurnoutDwg dictionary, and the type and side combos filter the model list through
 * GetTurnoutDwgModels. Choosing a model or direction looks up the matching TurnoutDwgFile, shows
 * its thumbnail and info, and stores it in the element. On OK the closing handler checks the name
 * and model, stores the name and direction, and turns the azimuth by pi if the direction changed.
 * The "..." button hides the dialog while a new position is picked on the alignment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

using Quatania.CDTranslatorMgd;
using Quatania.CADInterfaceMgd;
using Quatania.GenericDatoMgd;
using Quatania.CDEngineeringMix.Tracciato;
using Quatania.CADFactoryMgd;

namespace CdTurnout
{
    /// <summary>
    /// The model and position handlers write into te at once, so those values are already set on
    /// the element even if the dialog is then cancelled.
    /// </summary>
    public class FormTurnout : Form
    {
        private IDizionarioMgd diz;
        /// <summary>
        /// Supplies the categories, models, infos, alignment limits and design speed the form
        /// displays.
        /// </summary>
        private TurnoutManager toMgr;
        /// <summary>
        /// This is the same object as toMgr.SingleTurnout, which the calling command draws after
        /// OK.
        /// </summary>
        private TurnoutElement te;
        /// <summary>
        /// The invariant culture keeps numbers the same on every locale: with N3, 1234.5 shows as
        /// "1,234.500".
        /// </summary>
        private CultureInfo ci = CultureInfo.InvariantCulture;
        /// <summary>
        /// Selects the title, the name prefill, the preselection path and the help page.
        /// </summary>
        private bool edit;
        /// <summary>
        /// Direction index read from the model file when editing starts; stays 0 for a new turnout.
        /// A pick with the "..." button sets it to the direction the azimuth was picked with.
        /// </summary>
        private int preEditDirection;

        // designer variables
        private IContainer components = null;
        private Label l_trac;
        private Label l_cat;
        private ComboBox cb_cat;
        private Label l_lato;
        private ComboBox cb_lato;
        private ComboBox cb_dir;
        private Label l_dir;
        private Label l_prog;
        private TextBox tb_prog;
        private Button b_prog;
        private Label l_nome;
        private TextBox tb_nome;
        private Label l_velp;
        private TextBox tb_velp;
        private Label l_tipo;
        private ComboBox cb_tipo;
        private Label l_model;
        private ComboBox cb_model;
        private Button b_ok;
        private Button b_cancel;
        private Button b_help;
        private PictureBox pbox;
        private Label l_info;

        public FormTurnout(
            IDizionarioMgd _diz,
            TurnoutManager _toMgr, bool _edit)
        {
            // Must run first, because it creates every control that InitForm fills.
            InitializeComponent();
            this.diz = _diz;
            this.toMgr = _toMgr;
            this.edit = _edit;
            this.te = this.toMgr.SingleTurnout;

            // The handlers are attached only after InitForm, so the Text and SelectedIndex values
            // set there fire no handlers. For the same reason, InitForm calls AggiornaModel
            // itself.
            this.InitForm();

            // assign event handler for closing test of values in form
            this.FormClosing += FormTurnout_Closing;

            // assign events handler for combo boxes
            this.cb_cat.SelectedIndexChanged += Cb_cat_SelectedIndexChanged;
            // Type and side share one handler, because both filter the model list.
            this.cb_tipo.SelectedIndexChanged += Cb_TipoLato_SelectedIndexChanged;
            this.cb_lato.SelectedIndexChanged += Cb_TipoLato_SelectedIndexChanged;
            this.cb_model.SelectedIndexChanged += Cb_model_SelectedIndexChanged;
            this.cb_dir.SelectedIndexChanged += Cb_Dir_SelectedIndexChanged;

            // assign button click event handlers
            this.b_prog.Click += B_prog_Click;
        }

        private void InitForm()
        {
            this.l_info.Text = "";

            if(!edit)
            {
                this.Text = diz.TrMsg("Aggiungi scambio ferroviario");
            }
            else
            {
                this.Text = diz.TrMsg("Edita scambio ferroviario");
            }

            // Shows the alignment name with its start and end progressives, for example "(0.000 -
            // 1,250.000)".
            this.l_trac.Text = String.Format(diz.TrMsg("Tracciato:") + " {0} ({1} - {2})", 
                this.toMgr.GetNomeTracciato(),
                this.toMgr.GetProgI().ToString("N3", ci),
                this.toMgr.GetProgF().ToString("N3", ci));
            this.tb_prog.Text = te.Progressiva.ToString("N4", ci);
            // The design speed shown is the one at the turnout's progressive.
            this.tb_velp.Text = toMgr.GetVelProgetto(te.Progressiva).ToString("N3", ci);
            if (edit)
            {
                this.tb_nome.Text = te.Nome;
            }
            else
            {
                this.tb_nome.Text = diz.TrMsg("SCAMBIO");
            }
            // Categories are the keys of the model dictionary; AggiornaModel looks the category
            // text up in that dictionary, so an empty category text finds no model.
            this.cb_cat.Items.AddRange(toMgr.TurnoutDwg.Keys.ToArray());
            this.cb_tipo.Items.Add(diz.TrMsg("Semplice"));
            this.cb_tipo.Items.Add(diz.TrMsg("Intersezione"));
            this.cb_lato.Items.Add(diz.TrMsg("Sinistra"));
            this.cb_lato.Items.Add(diz.TrMsg("Destra"));
            this.cb_lato.Items.Add(diz.TrMsg("Simmetrico"));
            this.cb_lato.Items.Add(diz.TrMsg("Non definito"));
            this.cb_dir.Items.Add(diz.TrMsg("Avanti"));
            this.cb_dir.Items.Add(diz.TrMsg("Indietro"));

            // translate form controls text
            foreach (Control c in this.Controls) c.Text = diz.TrMsg(c.Text);

            // set form fields
            if(this.cb_cat.Items.Contains("RFI") && !edit)
            {
                this.cb_cat.Text = "RFI";
                List<string> a = toMgr.GetTurnoutDwgModels("RFI",
                    (int)TurnoutManager.TURNOUT_TYPE.SEMPLICE, (int)TurnoutManager.TURNOUT_SIDE.SX);
                if (a != null) this.cb_model.Items.AddRange(a.ToArray());
                this.cb_tipo.SelectedIndex = 0;
            }
            // Both modes start on the first side (Sinistra) and direction (Avanti); edit mode
            // overrides them below.
            this.cb_lato.SelectedIndex = 0;
            this.cb_dir.SelectedIndex = 0;

            if(edit)
            {
                string cat = te.DwgFile.GetCategory();

                // If the stored category is not among the keys, the model list stays empty, and OK
                // is refused until a model is chosen.
                if(this.cb_cat.Items.Contains(cat))
                {
                    this.cb_cat.Text = cat;
                    this.cb_tipo.SelectedIndex = te.DwgFile.TurnoutType;
                    this.cb_lato.SelectedIndex = te.DwgFile.TurnoutSide;
                    // Records the loaded direction, so that OK turns the azimuth only if the user
                    // changes it.
                    this.cb_dir.SelectedIndex = this.preEditDirection = te.DwgFile.TurnoutDir;
                    List<string> a = toMgr.GetTurnoutDwgModels(cat,
                        te.DwgFile.TurnoutType, te.DwgFile.TurnoutSide);
                    if (a != null)
                    {
                        this.cb_model.Items.AddRange(a.ToArray());
                        this.cb_model.Text = te.DwgFile.TurnoutModel;
                        // Handlers are not attached yet, so the thumbnail, info and DwgFile are
                        // refreshed explicitly.
                        AggiornaModel();
                    }
                }
            }
            
            // help button click event
            b_help.Click += B_help_Click;
        }

        /// <summary>
        /// Only an OK result is checked. Setting e.Cancel keeps the dialog open. Example: loaded as
        /// Avanti (0) and confirmed as Indietro (1), the azimuth gains pi.
        /// </summary>
        private void FormTurnout_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (this.DialogResult == DialogResult.OK)
            {
                if (this.tb_nome.Text == "")
                {
                    System.Windows.Forms.MessageBox.Show(diz.TrMsg("Assegnare un nome allo scambio!"), "CIVIL Design");
                    e.Cancel = true;
                    return;
                }
                if(this.cb_model.SelectedIndex < 0)
                {
                    System.Windows.Forms.MessageBox.Show(diz.TrMsg("Scegliere un modello di scambio!"), "CIVIL Design");
                    e.Cancel = true;
                    return;
                }
                te.Nome = this.tb_nome.Text;
                te.DwgFile.TurnoutDir = this.cb_dir.SelectedIndex;
                // A direction changed since the azimuth was set turns the turnout by half a turn.
                if (te.DwgFile.TurnoutDir != this.preEditDirection) te.Azimuth += Math.PI;
            }
        }

        // event handlers
        private void Cb_cat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Setting SelectedIndex to -1 raises SelectedIndexChanged when the index changes, so
            // the type and side handler can run here with -1 values before the model list is
            // cleared.
            this.cb_tipo.SelectedIndex = -1;
            this.cb_lato.SelectedIndex = -1;
            this.cb_model.Items.Clear();
            this.pbox.Image = null;
            this.l_info.Text = "";
        }

        private void Cb_TipoLato_SelectedIndexChanged(object sender, EventArgs e)
        {
            string cat = this.cb_cat.Text;
            int tipo = this.cb_tipo.SelectedIndex;
            int lato = this.cb_lato.SelectedIndex;
            string model = this.cb_model.Text;

            // check intersezione and side not allowed (sinistra / destra)
            if ( tipo == (int)TurnoutManager.TURNOUT_TYPE.INTERSEZIONE &&
                ( lato == (int)TurnoutManager.TURNOUT_SIDE.SX ||
                lato == (int)TurnoutManager.TURNOUT_SIDE.DX ) )
            {
                this.cb_model.Items.Clear();
                this.pbox.Image = null;
                this.l_info.Text = "";
                return;
            }

            // load new models for combined selections of tipo/side/cat
            this.cb_model.Items.Clear();
            List<string> a = toMgr.GetTurnoutDwgModels(cat, tipo, lato);
            if (a != null) this.cb_model.Items.AddRange(a.ToArray());
            
            this.pbox.Image = null;
            this.l_info.Text = "";

            // tips: track side change because the same model for "destro"
            // and "sinistro" exists, keep the model selected
            if (sender == cb_lato && this.cb_model.Items.Contains(model))
            {
                this.cb_model.Text = model;
            }

        }

        private void Cb_model_SelectedIndexChanged(object sender, EventArgs e)
        {
            AggiornaModel();
        }

        private void Cb_Dir_SelectedIndexChanged(object sender, EventArgs e)
        {
            AggiornaModel();
        }

        private void AggiornaModel()
        {
            // aggiorna il modello se sono disponibili front e back e l'info
            string cat = cb_cat.Text;
            // An empty or unknown category fails TryGetValue. A match needs the same type, model
            // name and side. With no match, the image, info and te.DwgFile are left untouched.
            TurnoutDwgFile tdf = !this.toMgr.TurnoutDwg.TryGetValue(cat, out List<TurnoutDwgFile> catDwg) ? null : catDwg.FirstOrDefault(
                t => t.TurnoutType == this.cb_tipo.SelectedIndex &&
                t.TurnoutModel == this.cb_model.Text &&
                t.TurnoutSide == this.cb_lato.SelectedIndex);

            if(tdf != null)
            {
                // Avanti shows the forward thumbnail; Indietro uses the backward one when it
                // exists.
                if (this.cb_dir.SelectedIndex == (int)TurnoutManager.TURNOUT_DIR.AVANTI)
                {
                    this.pbox.Image = tdf.DwgThumb;
                } 
                else if (tdf.DwgThumbBack != null) 
                {
                    this.pbox.Image = tdf.DwgThumbBack;
                }
                else // go back to forward when backward is unavaliable
                {
                    this.pbox.Image = tdf.DwgThumb;
                }

                // show the dwg file info
                this.l_info.Text = "";
                // Each info line is appended with a newline, one line per row of the label.
                List<string> il = this.toMgr.GetTurnoutDwgInfos(cat, tdf);
                if (il.Count > 0)
                {
                    il.ForEach(t => { this.l_info.Text += t + "\n"; });
                }
                else
                {
                    this.l_info.Text = diz.TrMsg("Nessuna informazione\ndisponibile");
                }

                // The only place where the form changes te.DwgFile, so it keeps the last matched
                // model.
                this.te.DwgFile = tdf;
            }
        }

        /// <summary>
        /// Hides the dialog and enables the main window so the user can pick in the drawing, then
        /// shows the dialog again and disables the main window.
        /// </summary>
        private void B_prog_Click(object sender, EventArgs e)
        {
            /** select a position on alignment **/

            CadHelper._EnableMainWindow(true);
            CadHelper._SetActiveMainWindow();
            this.Visible = false;
            CadHelper._SetFocusMainWindow();

            string customPrompt = diz.TrMsg("\nSelezionare il punto di inserimento dello scambio...");
            double prog = 0.0;
            double az = 0.0;
            Point3DMgd point = null;

            // Any result of zero or more is taken as a valid pick.
            if(CadHelper.SelectAlignmentPositionData(null, toMgr.GetTracciato(), customPrompt, ref prog, ref az, out point) >= 0)
            {
                te.Progressiva = prog;
                te.Azimuth = az;
                if (this.cb_dir.SelectedIndex == (int)TurnoutManager.TURNOUT_DIR.INDIETRO)
                {
                    // Backward turnouts are turned by half a turn (pi radians), so a pick at
                    // azimuth 0.5 gives about 3.6416. This uses the direction at pick time;
                    // changing direction later turns it again on OK.
                    te.Azimuth += Math.PI;
                    
                }
                // A pick made with Indietro and confirmed with Indietro gets one half-turn, not
                // two.
                this.preEditDirection = this.cb_dir.SelectedIndex;

                te.Point = point;
                this.tb_prog.Text = te.Progressiva.ToString("N3", ci);
                this.tb_velp.Text = toMgr.GetVelProgetto(prog).ToString("N3", ci);
            }
            
            this.Visible = true;
            CadHelper._EnableMainWindow(false);
        }

        /// <summary>
        /// The help tool receives one quoted argument: the program path joined to the page name
        /// with '|'.
        /// </summary>
        private void B_help_Click(object sender, EventArgs e)
        {
            string filepath = "";
            if(!edit)
            {
                filepath = "\"" + CADFactory.GetGeneralUtils().GetCDPath() +
                    "|Comando_Aggiungi_Scambio.htm\"";
            }
            else
            {
                filepath = "\"" + CADFactory.GetGeneralUtils().GetCDPath() +
                    "|Comando_Modifica_Scambio.htm\"";
            }

            try
            {
                // Any exception from starting the help process is swallowed, so a failed start
                // just shows nothing.
                System.Diagnostics.Process.Start(CADFactory.GetGeneralUtils().GetCDPath() + "cdhelp.exe", filepath);
            }
            catch { }
        }

        // designer generated code below.
        protected override void Dispose(bool disposing)
        {
            // Frees the designer components container when the form is disposed.
            if (disposing && (components != null)) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// b_ok and b_cancel carry DialogResult values, so clicking them closes the modal dialog
        /// with OK or Cancel, which FormTurnout_Closing then checks.
        /// </summary>
        private void InitializeComponent()
        {
            this.l_trac = new System.Windows.Forms.Label();
            this.l_cat = new System.Windows.Forms.Label();
            this.cb_cat = new System.Windows.Forms.ComboBox();
            this.l_lato = new System.Windows.Forms.Label();
            this.cb_lato = new System.Windows.Forms.ComboBox();
            this.cb_dir = new System.Windows.Forms.ComboBox();
            this.l_dir = new System.Windows.Forms.Label();
            this.l_prog = new System.Windows.Forms.Label();
            this.tb_prog = new System.Windows.Forms.TextBox();
            this.b_prog = new System.Windows.Forms.Button();
            this.l_nome = new System.Windows.Forms.Label();
            this.tb_nome = new System.Windows.Forms.TextBox();
            this.l_velp = new System.Windows.Forms.Label();
            this.tb_velp = new System.Windows.Forms.TextBox();
            this.l_tipo = new System.Windows.Forms.Label();
            this.cb_tipo = new System.Windows.Forms.ComboBox();
            this.l_model = new System.Windows.Forms.Label();
            this.cb_model = new System.Windows.Forms.ComboBox();
            this.b_ok = new System.Windows.Forms.Button();
            this.b_cancel = new System.Windows.Forms.Button();
            this.b_help = new System.Windows.Forms.Button();
            this.pbox = new System.Windows.Forms.PictureBox();
            this.l_info = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pbox)).BeginInit();
            this.SuspendLayout();
            // 
            // l_trac
            // 
            this.l_trac.AutoSize = true;
            this.l_trac.Location = new System.Drawing.Point(12, 9);
            this.l_trac.Name = "l_trac";
            this.l_trac.Size = new System.Drawing.Size(52, 13);
            this.l_trac.TabIndex = 0;
            this.l_trac.Text = "Tracciato";
            // 
            // l_cat
            // 
            this.l_cat.AutoSize = true;
            this.l_cat.Location = new System.Drawing.Point(12, 139);
            this.l_cat.Name = "l_cat";
            this.l_cat.Size = new System.Drawing.Size(52, 13);
            this.l_cat.TabIndex = 1;
            this.l_cat.Text = "Categoria";
            // 
            // cb_cat
            // 
            this.cb_cat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_cat.FormattingEnabled = true;
            this.cb_cat.Location = new System.Drawing.Point(14, 158);
            this.cb_cat.Name = "cb_cat";
            this.cb_cat.Size = new System.Drawing.Size(148, 21);
            this.cb_cat.TabIndex = 2;
            // 
            // l_lato
            // 
            this.l_lato.AutoSize = true;
            this.l_lato.Location = new System.Drawing.Point(15, 187);
            this.l_lato.Name = "l_lato";
            this.l_lato.Size = new System.Drawing.Size(28, 13);
            this.l_lato.TabIndex = 3;
            this.l_lato.Text = "Lato";
            // 
            // cb_lato
            // 
            this.cb_lato.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_lato.FormattingEnabled = true;
            this.cb_lato.Location = new System.Drawing.Point(15, 206);
            this.cb_lato.Name = "cb_lato";
            this.cb_lato.Size = new System.Drawing.Size(147, 21);
            this.cb_lato.TabIndex = 2;
            // 
            // cb_dir
            // 
            this.cb_dir.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_dir.FormattingEnabled = true;
            this.cb_dir.Location = new System.Drawing.Point(170, 206);
            this.cb_dir.Name = "cb_dir";
            this.cb_dir.Size = new System.Drawing.Size(121, 21);
            this.cb_dir.TabIndex = 2;
            // 
            // l_dir
            // 
            this.l_dir.AutoSize = true;
            this.l_dir.Location = new System.Drawing.Point(169, 187);
            this.l_dir.Name = "l_dir";
            this.l_dir.Size = new System.Drawing.Size(51, 13);
            this.l_dir.TabIndex = 3;
            this.l_dir.Text = "Direzione";
            // 
            // l_prog
            // 
            this.l_prog.AutoSize = true;
            this.l_prog.Location = new System.Drawing.Point(12, 40);
            this.l_prog.Name = "l_prog";
            this.l_prog.Size = new System.Drawing.Size(62, 13);
            this.l_prog.TabIndex = 0;
            this.l_prog.Text = "Progressiva";
            // 
            // tb_prog
            // 
            this.tb_prog.Location = new System.Drawing.Point(15, 57);
            this.tb_prog.Name = "tb_prog";
            this.tb_prog.Size = new System.Drawing.Size(96, 20);
            this.tb_prog.TabIndex = 4;
            // 
            // b_prog
            // 
            this.b_prog.Location = new System.Drawing.Point(117, 55);
            this.b_prog.Name = "b_prog";
            this.b_prog.Size = new System.Drawing.Size(31, 23);
            this.b_prog.TabIndex = 5;
            this.b_prog.Text = "...";
            this.b_prog.UseVisualStyleBackColor = true;
            // 
            // l_nome
            // 
            this.l_nome.AutoSize = true;
            this.l_nome.Location = new System.Drawing.Point(12, 88);
            this.l_nome.Name = "l_nome";
            this.l_nome.Size = new System.Drawing.Size(77, 13);
            this.l_nome.TabIndex = 0;
            this.l_nome.Text = "Nome scambio";
            // 
            // tb_nome
            // 
            this.tb_nome.Location = new System.Drawing.Point(15, 104);
            this.tb_nome.Name = "tb_nome";
            this.tb_nome.Size = new System.Drawing.Size(275, 20);
            this.tb_nome.TabIndex = 4;
            // 
            // l_velp
            // 
            this.l_velp.AutoSize = true;
            this.l_velp.Location = new System.Drawing.Point(167, 40);
            this.l_velp.Name = "l_velp";
            this.l_velp.Size = new System.Drawing.Size(98, 13);
            this.l_velp.TabIndex = 0;
            this.l_velp.Text = "Velocità di progetto";
            // 
            // tb_velp
            // 
            this.tb_velp.Location = new System.Drawing.Point(170, 57);
            this.tb_velp.Name = "tb_velp";
            this.tb_velp.ReadOnly = true;
            this.tb_velp.Size = new System.Drawing.Size(120, 20);
            this.tb_velp.TabIndex = 4;
            // 
            // l_tipo
            // 
            this.l_tipo.AutoSize = true;
            this.l_tipo.Location = new System.Drawing.Point(167, 139);
            this.l_tipo.Name = "l_tipo";
            this.l_tipo.Size = new System.Drawing.Size(28, 13);
            this.l_tipo.TabIndex = 1;
            this.l_tipo.Text = "Tipo";
            // 
            // cb_tipo
            // 
            this.cb_tipo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_tipo.FormattingEnabled = true;
            this.cb_tipo.Location = new System.Drawing.Point(171, 158);
            this.cb_tipo.Name = "cb_tipo";
            this.cb_tipo.Size = new System.Drawing.Size(119, 21);
            this.cb_tipo.TabIndex = 2;
            // 
            // l_model
            // 
            this.l_model.AutoSize = true;
            this.l_model.Location = new System.Drawing.Point(15, 238);
            this.l_model.Name = "l_model";
            this.l_model.Size = new System.Drawing.Size(44, 13);
            this.l_model.TabIndex = 1;
            this.l_model.Text = "Modello";
            // 
            // cb_model
            // 
            this.cb_model.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_model.FormattingEnabled = true;
            this.cb_model.Location = new System.Drawing.Point(14, 255);
            this.cb_model.Name = "cb_model";
            this.cb_model.Size = new System.Drawing.Size(148, 21);
            this.cb_model.TabIndex = 2;
            // 
            // b_ok
            // 
            this.b_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.b_ok.Location = new System.Drawing.Point(12, 376);
            this.b_ok.Name = "b_ok";
            this.b_ok.Size = new System.Drawing.Size(111, 23);
            this.b_ok.TabIndex = 7;
            this.b_ok.Text = "OK";
            this.b_ok.UseVisualStyleBackColor = true;
            // 
            // b_cancel
            // 
            this.b_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.b_cancel.Location = new System.Drawing.Point(134, 376);
            this.b_cancel.Name = "b_cancel";
            this.b_cancel.Size = new System.Drawing.Size(75, 23);
            this.b_cancel.TabIndex = 7;
            this.b_cancel.Text = "Annulla";
            this.b_cancel.UseVisualStyleBackColor = true;
            // 
            // b_help
            // 
            this.b_help.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.b_help.Location = new System.Drawing.Point(215, 376);
            this.b_help.Name = "b_help";
            this.b_help.Size = new System.Drawing.Size(75, 23);
            this.b_help.TabIndex = 7;
            this.b_help.Text = "?";
            this.b_help.UseVisualStyleBackColor = true;
            // 
            // pbox
            // 
            this.pbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pbox.Location = new System.Drawing.Point(13, 297);
            this.pbox.Name = "pbox";
            this.pbox.Size = new System.Drawing.Size(279, 68);
            this.pbox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbox.TabIndex = 0;
            this.pbox.TabStop = false;
            // 
            // l_info
            // 
            this.l_info.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.l_info.Location = new System.Drawing.Point(168, 238);
            this.l_info.Name = "l_info";
            this.l_info.Padding = new System.Windows.Forms.Padding(2);
            this.l_info.Size = new System.Drawing.Size(123, 56);
            this.l_info.TabIndex = 0;
            this.l_info.Text = "info";
            // 
            // FormTurnout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(304, 411);
            this.Controls.Add(this.pbox);
            this.Controls.Add(this.l_info);
            this.Controls.Add(this.b_help);
            this.Controls.Add(this.b_cancel);
            this.Controls.Add(this.b_ok);
            this.Controls.Add(this.b_prog);
            this.Controls.Add(this.tb_nome);
            this.Controls.Add(this.tb_velp);
            this.Controls.Add(this.tb_prog);
            this.Controls.Add(this.l_dir);
            this.Controls.Add(this.l_lato);
            this.Controls.Add(this.cb_dir);
            this.Controls.Add(this.cb_lato);
            this.Controls.Add(this.cb_tipo);
            this.Controls.Add(this.l_tipo);
            this.Controls.Add(this.cb_model);
            this.Controls.Add(this.cb_cat);
            this.Controls.Add(this.l_model);
            this.Controls.Add(this.l_cat);
            this.Controls.Add(this.l_nome);
            this.Controls.Add(this.l_velp);
            this.Controls.Add(this.l_prog);
            this.Controls.Add(this.l_trac);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(320, 450);
            this.Name = "FormTurnout";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "FormTurnout";
            ((System.ComponentModel.ISupportInitialize)(this.pbox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }


}
