/*
 * Checks CdTurnoutCommand.Update, which takes an entity id, a code, an operation name and an
 * alignment name. A turnout moved or rotated by hand is put back on its alignment. An alignment
 * change moves its turnouts only once CD-CGENUPDATE1 holds 0x200000. TurnoutManager then reloads
 * and redraws an alignment's turnouts in one batch.
 */
using System;
using System.IO;
using System.Linq;
using HostStandIn;
using Quatania.CADInterfaceMgd;
using Quatania.GenericDatoMgd;
using Xunit;

namespace CdTurnout.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// Index 4 of the CD-C_TURNOUT XData is the chainage.
        /// </summary>
        static double Chainage(BlockReference r) { return (double)r.XData["CD-C_TURNOUT"][4].Value; }

        [Fact]
        public void MovedOrRotatedTurnoutGoesBackOnItsAlignment()
        {
            Host.Rail();
            BlockReference r = Host.Place("40,0");
            r.Attributes[0].Position = new Point3DMgd(42, 1);

            r.Move(5, 7);
            CdTurnoutCommand.Update(new IEntityIDMgd(r), 1, "MOVE", "");
            // Moved to (45,7), the block drops back onto the first leg at (45,0), chainage 100 +
            // 45 = 145, and the attribute gets the same (0,-7) shift, from (47,8) to (47,1).
            Assert.Equal("45,0,0", r.Position.ToString());
            Assert.Equal("47,1,0", r.Attributes[0].Position.ToString());
            Assert.Equal(145, Chainage(r), 9);

            r.Rotate(Math.PI / 2);
            CdTurnoutCommand.Update(new IEntityIDMgd(r), 2, "ROTATE", "");
            // The rotation returns to the leg's direction, 0, and the attribute stays where it
            // was.
            Assert.Equal(0, r.Rotation, 9);
            Assert.Equal("47,1,0", r.Attributes[0].Position.ToString());

            Host.Run(CdTurnoutCommand.EditTurnout, r.Handle, "cb_dir=Indietro", "b_ok");
            r = (BlockReference)Drawing.Entities.Last();
            r.Move(1, 1);
            CdTurnoutCommand.Update(new IEntityIDMgd(r), 1, "MOVE", "");
            // A turnout edited to Indietro keeps its reversed π after a move.
            Assert.Equal(Math.PI, r.Rotation, 9);
        }

        [Fact]
        public void ChangedAlignmentMovesItsTurnoutsOnlyWithDynamicUpdate()
        {
            Alignment a = Host.Rail();
            BlockReference r = Host.Place("50,0");
            Alignment other = Drawing.AddAlignment("B1", true, 80, 0, new Point3DMgd(0, 0), new Point3DMgd(100, 0));
            a.Vertices = a.Vertices.Select(v => new Point3DMgd(v.x, v.y + 10)).ToList();

            CdTurnoutCommand.Update(Drawing.IdOf(a), 1, "MOVE", a.InternalName);
            // Without the setting, the turnout stays put after the alignment shifts up by 10.
            Assert.Equal("50,0,0", r.Position.ToString());

            Drawing.SysVars["CD-CGENUPDATE1"] = 0x200000;
            CdTurnoutCommand.Update(Drawing.IdOf(other), 1, "MOVE", other.InternalName);
            // An Update for another alignment leaves this turnout alone; one for its own alignment
            // makes it follow the shift to (50,10) and keep chainage 150.
            Assert.Equal("50,0,0", r.Position.ToString());
            CdTurnoutCommand.Update(Drawing.IdOf(a), 1, "MOVE", a.InternalName);
            Assert.Equal("50,10,0", r.Position.ToString());
            Assert.Equal(150, Chainage(r), 9);
        }

        [Fact]
        public void BatchLoadsAddsAndRedrawsTheAlignmentsTurnouts()
        {
            Alignment a = Host.Rail();
            Drawing.SetProfile(a, new Point3DMgd(100, 10), new Point3DMgd(200, 12), new Point3DMgd(300, 8));
            Drawing.CDPath = Host.Install("RFI/S60U_170_012_DX.dwg", "RFI/S60U_250_012_DX.dwg", "RFI/Back/S60U_250_012_DX_Back.dwg");
            BlockReference placed = Host.Place("30,0");

            TurnoutManager toMgr = new TurnoutManager(Drawing.CDPath, Host.Load(a));
            toMgr.LoadTurnoutResources();
            TurnoutElement added = new TurnoutElement(toMgr.TurnoutDwg["RFI"].Single(f => f.TurnoutRadius == 250), 250) { Nome = "SC2" };
            added.DwgFile.TurnoutDir = 1;
            toMgr.AddTurnoutElement(added);
            // The profile gives z: chainage 250 lies between (200,12) and (300,8), so 12 − 50 ×
            // 0.04 = 10.
            Assert.Equal("100,50,10", added.Point.ToString());
            Assert.Equal(Math.PI / 2, added.Azimuth, 9);
            toMgr.DrawTurnouts();

            // the first model file is gone: its turnout is redrawn from the block already defined
            File.Delete(Path.Combine(Drawing.CDPath, "Rail", "Turnouts", "RFI", "S60U_170_012_DX.dwg"));
            toMgr = new TurnoutManager(Drawing.CDPath, Host.Load(a));
            toMgr.LoadTurnoutsFromDrawing(null, true);
            TurnoutElement first = toMgr.AlignmentTurnouts.Single(t => t.Nome == "SC1");
            // Point (30,0) gives chainage 130 and elevation 10 + 30 × 0.02 = 10.6 on the grade
            // from (100,10) to (200,12).
            Assert.Equal(130, first.Progressiva, 9);
            Assert.Equal("30,0,10.6", first.Point.ToString());
            // With its model file deleted, SC1 is still read back with its block name and the
            // length kept in its XData.
            Assert.Equal("S60U_170_012_DX", first.DwgFile.DwgName);
            Assert.Equal(25.0822, first.DwgFile.TurnoutLength);
            Assert.Equal(10.6, first.ProfileElevation, 9);
            Assert.Equal(0.02, first.ProfileSlope, 9);
            Assert.Equal("S60U/250/0.12", toMgr.AlignmentTurnouts.Single(t => t.Nome == "SC2").DwgFile.TurnoutModel);

            toMgr.DrawTurnouts();
            BlockReference[] drawn = Drawing.Entities.OfType<BlockReference>().ToArray();
            // Drawing again replaces the earlier block, and direction 1 gives SC2 the _Back block.
            Assert.DoesNotContain(placed, drawn);
            Assert.Equal(new[] { "S60U_170_012_DX", "S60U_250_012_DX_Back" }, drawn.Select(b => b.Block).OrderBy(b => b));
            Assert.All(drawn, b => Assert.Equal(a.InternalName, b.XData["CD-C_TURNOUT"][1].Value));
        }
    }
}
