/*
 * Drives CdTurnoutCommand.AddTurnout and EditTurnout through Host.Run, feeding the alignment name,
 * a point and dialog settings as typed lines, then reads the dialog states, the messages and the
 * resulting block. The alignment from Host.Rail runs from (0,0) to (100,0) to (100,100), with
 * chainage starting at 100. A point's chainage is therefore 100 plus its distance along that path.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using HostStandIn;
using Quatania.GenericDatoMgd;
using Xunit;

namespace CdTurnout.Tests
{
    public class CommandTests
    {

        /// <summary>
        /// SingleOrDefault gives null when nothing was drawn and throws when more than one block is
        /// present.
        /// </summary>
        static BlockReference Turnout() { return Drawing.Entities.OfType<BlockReference>().SingleOrDefault(); }

        static object[] XData(BlockReference r) { return r.XData["CD-C_TURNOUT"].Select(d => d.Value).ToArray(); }

        [Fact]
        public void AddTurnoutDrawsTheChosenModelAtThePointOnTheAlignment()
        {
            Alignment a = Host.Rail();
            string output = Host.Run(CdTurnoutCommand.AddTurnout, "A1", "102,50", "cb_lato=Destra", "cb_model=S60U/170/0.12", "tb_nome=SC1", "b_ok");

            // 102,50 falls on the second leg at (100,50), so the chainage is 100 + 100 + 50 = 250;
            // the name and category start as SCAMBIO and RFI.
            Assert.Contains("Tracciato: A1 (100.000 - 300.000) | tb_prog: 250.0000 | tb_velp: 80.000 | tb_nome: SCAMBIO | cb_cat: RFI", output);
            Assert.Contains("l_info: R: 170 m; Tan: 0.12; L: 25.082 m; V: 30 km/h | preview: shown", output);
            BlockReference r = Turnout();
            Assert.Equal("S60U_170_012_DX", r.Block);
            Assert.Equal("CD-TURNOUT", r.Layer);
            Assert.Equal("100,50,0", r.Position.ToString());
            // The block takes the second leg's direction, along +y, which is π/2.
            Assert.Equal(Math.PI / 2, r.Rotation, 9);
            Assert.Equal("SC1", r.Attributes.Single(t => t.Tag == "TURNOUT").Text);
            // The XData carries the alignment's internal name, the category folder relative to the
            // install, direction 0, the chainage and the model length.
            Assert.Equal(new object[] { "CD-C_TURNOUT", a.InternalName, Path.Combine("Rail", "Turnouts", "RFI"), 0, 250.0, 25.0822 }, XData(r));
        }

        [Fact]
        public void EditTurnoutRedrawsTheChangedTurnout()
        {
            Host.Rail();
            BlockReference old = Host.Place("102,50");

            string output = Host.Run(CdTurnoutCommand.EditTurnout, old.Handle, "cb_dir=Indietro", "tb_nome=SC2", "b_ok");

            Assert.Contains("Edita scambio ferroviario | l_trac: Tracciato: A1 (100.000 - 300.000) | tb_prog: 250.0000 | tb_velp: 80.000 | tb_nome: SC1 | cb_cat: RFI | cb_tipo: Semplice | cb_lato: Destra | cb_dir: Avanti | cb_model: S60U/170/0.12", output);
            BlockReference r = Turnout();
            // Editing replaces the block rather than changing it in place.
            Assert.NotSame(old, r);
            Assert.Equal("S60U_170_012_DX_Back", r.Block);
            // Indietro turns the block by π to 3π/2, picks the _Back block and stores direction 1.
            Assert.Equal(Math.PI * 3 / 2, r.Rotation, 9);
            Assert.Equal("SC2", r.Attributes.Single().Text);
            Assert.Equal(1, XData(r)[3]);
        }

        [Fact]
        public void CommandsStopOnWhatTheyCannotUse()
        {
            Alignment road = Host.Rail();
            road.Kind = 1;
            Host.Run(CdTurnoutCommand.AddTurnout, "A1");
            // An alignment whose Kind is 1 stops the command before any point or dialog; an
            // unknown name or an empty point stops it with no dialog.
            Assert.Equal(new[] { "Il tracciato non è di tipo FERROVIARIO!" }, Messages().ToArray());

            Host.Rail();
            Assert.DoesNotContain("[dialog]", Host.Run(CdTurnoutCommand.AddTurnout, "B9"));
            Assert.DoesNotContain("[dialog]", Host.Run(CdTurnoutCommand.AddTurnout, "A1", ""));

            Drawing.CDPath = Host.Install();
            Host.Run(CdTurnoutCommand.AddTurnout, "A1", "50,0");
            // An install without the turnouts folder stops the command after the point is given.
            Assert.Equal(new[] { "Cartella degli scambi non trovata!" }, Messages().ToArray());

            Host.Rail();
            Host.Run(CdTurnoutCommand.AddTurnout, "A1", "50,0", "cb_lato=Destra", "cb_model=S60U/1200/0.040", "b_ok");
            Assert.StartsWith("Impossibile disegnare lo scambio.", Messages().Single());
            Assert.Null(Turnout());

            Drawing.Add(new BlockReference { Block = "OTHER" });
            Assert.Contains("Oggetto non valido.", Host.Run(CdTurnoutCommand.EditTurnout, Drawing.Entities.Last().Handle));
            // A block of another name is refused, and an unknown handle opens no dialog.
            Assert.DoesNotContain("[dialog]", Host.Run(CdTurnoutCommand.EditTurnout, "FFFF"));
        }

        static System.Collections.Generic.List<string> Messages() { return ExampleHost.DialogDriver.Messages; }

        [Fact]
        public void OkNeedsANameAndAModel()
        {
            Host.Rail();
            Host.Run(CdTurnoutCommand.AddTurnout, "A1", "50,0", "tb_nome=", "b_ok", "tb_nome=SC1", "b_ok", "cb_model=S60U/400/0.074/CM", "b_ok");
            // A refused OK leaves the dialog open. The name is checked before the model, and the
            // side left untouched gives the SX block.
            Assert.Equal(new[] { "Assegnare un nome allo scambio!", "Scegliere un modello di scambio!" }, Messages().ToArray());
            Assert.Equal("S60U_400_0074_CM_SX", Turnout().Block);
        }

        [Fact]
        public void DialogRulesForCategoryTypeAndSide()
        {
            Host.Rail();
            string output = Host.Run(CdTurnoutCommand.AddTurnout, "A1", "50,0", "cb_model=S60U/170/0.12", "cb_cat=TRAM",
                "cb_cat=RFI", "cb_lato=Sinistra", "cb_tipo=Intersezione", "cb_model=I60U/170/0.12", "cb_lato=Non definito", "cb_model=I60U/0/0.12", "b_cancel");
            string[] states = output.Split('\n').Where(l => l.StartsWith("[dialog]")).ToArray();

            // The indices count state lines from the initial one as each input is applied;
            // switching the category to TRAM clears type, side, model and the preview.
            Assert.Contains("cb_cat: TRAM | cb_tipo:  | cb_lato:  | cb_dir: Avanti | cb_model:  | l_info:  | preview: none", states[2]);
            // With type Intersezione and side Sinistra, I60U/170/0.12 is not taken.
            Assert.Contains("cb_tipo: Intersezione | cb_lato: Sinistra | cb_dir: Avanti | cb_model:  |", states[6]);
            // With side Non definito, the radius 0 model shows "-" for both radius and speed.
            Assert.Contains("cb_model: I60U/0/0.12 | l_info: R: -; T: 0.12; L: 29.784 m; V: - | preview: shown", states[8]);
            Assert.Null(Turnout());

            Drawing.CDPath = Host.Install("TRAM/S49_100_010_SX.dwg");
            // Indietro under a TRAM-only install, followed by cancel, writes no error.
            Assert.DoesNotContain("[error]", Host.Run(CdTurnoutCommand.AddTurnout, "A1", "50,0", "cb_dir=Indietro", "b_cancel"));
        }

        [Fact]
        public void PickButtonTakesANewPoint()
        {
            Host.Rail();
            string output = Host.Run(CdTurnoutCommand.AddTurnout, "A1", "50,0", "cb_dir=Indietro", "b_prog", "60,-3", "cb_model=S60U/400/0.074/CM", "b_ok");

            // b_prog asks for a new point: 60,-3 lands at (60,0), which gives chainage 100 + 60 =
            // 160.
            Assert.Contains("tb_prog: 160.000 | tb_velp: 80.000", output);
            Assert.Equal("60,0,0", Turnout().Position.ToString());
            // The first leg points along +x, so Indietro gives π.
            Assert.Equal(Math.PI, Turnout().Rotation, 9);
            Assert.Equal(160.0, XData(Turnout())[4]);
        }

        [Fact]
        public void HelpButtonShowsTheCommandsTopic()
        {
            Host.Rail();
            string log = Path.GetTempFileName();
            Drawing.CDPath = Host.Install("RFI/S60U_170_012_SX.dwg");
            File.WriteAllText(Drawing.CDPath + "cdhelp.exe", "#!/bin/sh\necho \"$*\" > " + log + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Drawing.CDPath + "cdhelp.exe").WaitForExit();
            Host.Run(CdTurnoutCommand.AddTurnout, "A1", "50,0", "b_help", "b_cancel");
            // The help program runs apart from the command, so this polls up to 100 × 50 ms for
            // the log to be written.
            for (int i = 0; i < 100 && new FileInfo(log).Length == 0; i++) Thread.Sleep(50);

            // The script echoes its arguments, so the help is started with the install path and
            // the topic joined by '|'.
            Assert.Equal(Drawing.CDPath + "|Comando_Aggiungi_Scambio.htm", File.ReadAllText(log).Trim());
        }
    }
}
