/*
 * Checks how TurnoutManager and TurnoutDwgFile read the model catalogue. Categories are the
 * subfolders of Rail/Turnouts under an install made by Host.Install, and type, side, model, radius
 * and tangent come from each file name.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace CdTurnout.Tests
{
    public class CatalogueTests
    {
        static TurnoutManager Manager(string cdPath)
        {
            return new TurnoutManager(cdPath, Host.Load(Host.Rail()));
        }

        [Fact]
        public void LoadTurnoutResourcesTakesCategoriesFromSubfolders()
        {
            string cd = Host.Install("RFI/S60U_250_012_SX.dwg", "RFI/S60U_170_012_SX.dwg", "RFI/Back/S60U_170_012_SX_Back.dwg",
                "TEST/S54_100_010_DX.dwg", "loose.dwg");
            Directory.CreateDirectory(Path.Combine(cd, "Rail", "Turnouts", "EMPTY"));
            TurnoutManager toMgr = Manager(cd);

            // Here it returns 1, and the Back subfolder, the empty EMPTY folder and loose.dwg at
            // the root add nothing, so RFI holds 2 files and only RFI and TEST are keys; an
            // install with no Rail/Turnouts folder gives 0.
            Assert.Equal(1, toMgr.LoadTurnoutResources());
            Assert.Equal(new[] { "RFI", "TEST" }, toMgr.TurnoutDwg.Keys.OrderBy(k => k));
            Assert.Equal(2, toMgr.TurnoutDwg["RFI"].Count);

            Assert.Equal(0, Manager(Host.Install()).LoadTurnoutResources());
        }

        [Fact]
        public void DwgFileNameGivesTypeSideModelAndPaths()
        {
            string folder = Path.Combine("cd", "Rail", "Turnouts", "RFI");
            TurnoutDwgFile f = new TurnoutDwgFile(Path.Combine(folder, "S60U_400_0074_CM_SX.dwg"));
            Assert.Equal((int)TurnoutManager.TURNOUT_TYPE.SEMPLICE, f.TurnoutType);
            Assert.Equal((int)TurnoutManager.TURNOUT_SIDE.SX, f.TurnoutSide);
            // "0074" reads as 0.074, and the CM suffix stays in the model, with the parts joined
            // by slashes.
            Assert.Equal("S60U/400/0.074/CM", f.TurnoutModel);
            Assert.Equal(400, f.TurnoutRadius);
            Assert.Equal(0.074, f.TurnoutTangent);
            Assert.Equal(Path.Combine("Rail", "Turnouts", "RFI"), f.DwgCDRelativeFolder);
            Assert.Equal("RFI", f.GetCategory());
            Assert.Equal(Path.Combine(folder, "Back", "S60U_400_0074_CM_SX_Back.dwg"), f.DwgPathBack);
            Assert.NotNull(f.DwgThumb);

            TurnoutDwgFile i = new TurnoutDwgFile(Path.Combine(folder, "I60U_0_0243_NS.dwg"));
            Assert.Equal((int)TurnoutManager.TURNOUT_TYPE.INTERSEZIONE, i.TurnoutType);
            Assert.Equal((int)TurnoutManager.TURNOUT_SIDE.NS, i.TurnoutSide);
            Assert.Null(i.DwgThumbBack);

            TurnoutDwgFile odd = new TurnoutDwgFile(Path.Combine("cd", "Models", "Deviatoio_DX.dwg"));
            Assert.Equal("Deviatoio_DX", odd.TurnoutModel);
            Assert.Equal(0, odd.TurnoutRadius);
            // A name that does not fit the pattern keeps the whole name as the model and has
            // radius 0, and a path without Rail/Turnouts gives no relative folder.
            Assert.Null(odd.DwgCDRelativeFolder);

            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("it-IT");
            // Under it-IT the comma is the decimal sign, so getting 0.12 shows the tangent is not
            // parsed with the current culture.
            try { Assert.Equal(0.12, new TurnoutDwgFile(Path.Combine(folder, "S60U_170_012_SX.dwg")).TurnoutTangent); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void ModelsAreListedByRadiusForKnownCategories()
        {
            TurnoutManager toMgr = Manager(Host.Install("RFI/S60U_400_0094_DX.dwg", "RFI/S60U_170_012_DX.dwg",
                "RFI/S60U_250_0092_DX.dwg", "RFI/S60U_250_012_SX.dwg"));
            toMgr.LoadTurnoutResources();

            // The models are sorted by radius and the SX file is left out by the last argument; a
            // category that was not loaded gives null rather than an empty list.
            Assert.Equal(new[] { "S60U/170/0.12", "S60U/250/0.092", "S60U/400/0.094" }, toMgr.GetTurnoutDwgModels("RFI", 0, 1));
            Assert.Null(toMgr.GetTurnoutDwgModels("FS", 0, 1));
        }

        [Fact]
        public void InfosAreKnownForRfiModelsOnly()
        {
            TurnoutManager toMgr = Manager(Host.Install());
            TurnoutDwgFile sm = new TurnoutDwgFile(Path.Combine("cd", "Rail", "Turnouts", "RFI", "S60U_170_012_SM.dwg"));

            Assert.Equal(new[] { "R: 170 m", "Tan: 0.12", "L: 25.056 m", "V: 30 km/h" }, toMgr.GetTurnoutDwgInfos("RFI", sm));
            // Asking for the infos also stores the length, 25.0556 for this SM file; the info line
            // shows it rounded to 25.056.
            Assert.Equal(25.0556, sm.TurnoutLength);

            TurnoutDwgFile unknown = new TurnoutDwgFile(Path.Combine("cd", "Rail", "Turnouts", "RFI", "S60U_999_012_SX.dwg"));
            // No infos come for a radius of 999 in RFI, nor for the same file under TEST.
            Assert.Empty(toMgr.GetTurnoutDwgInfos("RFI", unknown));
            Assert.Empty(toMgr.GetTurnoutDwgInfos("TEST", sm));
        }
    }
}
