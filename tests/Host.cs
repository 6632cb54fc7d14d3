using System;
using System.IO;
using ExampleHost;
using HostStandIn;
using Quatania.CDEngineeringMix.Tracciato;
using Quatania.GenericDatoMgd;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CdTurnout.Tests
{
    /// <summary>A fresh drawing with one straight rail alignment, and model folders made on demand.</summary>
    static class Host
    {
        static readonly string standInInstall = Drawing.CDPath;

        public static Alignment Rail()
        {
            Drawing.Reset();
            Drawing.CDPath = standInInstall;
            return Drawing.AddAlignment("A1", true, 80, 100, new Point3DMgd(0, 0), new Point3DMgd(100, 0), new Point3DMgd(100, 100));
        }

        public static ITracciato Load(Alignment a)
        {
            ITracciato tr = (ITracciato)ITracciatoFactoryMgd.getFactory(0).getTracciato(0);
            tr.caricaDaId(Drawing.IdOf(a));
            return tr;
        }

        /// <summary>Runs a command as the host does, the lines typed as input; gives what it wrote.</summary>
        public static string Run(Action command, params string[] input)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetIn(new StringReader(string.Join("\n", input) + "\n"));
            Console.SetOut(output);
            DialogDriver.Messages.Clear();
            DialogDriver.Start();
            try { command(); }
            finally { Console.SetOut(console); }
            return output.ToString();
        }

        /// <summary>Places a turnout through AddTurnout and the dialog.</summary>
        public static BlockReference Place(string point)
        {
            Run(CdTurnoutCommand.AddTurnout, "A1", point, "cb_lato=Destra", "cb_model=S60U/170/0.12", "tb_nome=SC1", "b_ok");
            return (BlockReference)Drawing.Entities[Drawing.Entities.Count - 1];
        }

        /// <summary>A new install folder (with separator) holding the given model files, each one tag a line.</summary>
        public static string Install(params string[] models)
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            foreach (string m in models)
            {
                string file = Path.Combine(root, "Rail", "Turnouts", m);
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "TURNOUT\n");
            }
            Directory.CreateDirectory(root);
            return root;
        }
    }
}
