// The example host: plays the host CAD's part for the plug-in at the console. It reads typed
// commands, one a line, and the picks and dialog answers that they ask for from the same input.
using System;
using System.Globalization;
using System.Linq;
using CdTurnout;
using HostStandIn;
using Quatania.CADInterfaceMgd;
using Quatania.GenericDatoMgd;

namespace ExampleHost
{
    /// <summary>
    /// Main and DialogDriver both read Console.In. A script therefore puts a command's picks and
    /// dialog answers on the lines straight after that command.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The Windows Forms dialog shown by the plug-in commands needs a single-threaded
        /// apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // The timer belongs to this thread. A Windows Forms timer only ticks while a message
            // loop runs, so the driver acts only while a command has a form shown.
            DialogDriver.Start();
            string line;
            while ((line = Console.In.ReadLine()) != null) Run(line);
        }

        public static void Run(string line)
        {
            // A null separator splits on any whitespace, and dropping empty entries merges runs of
            // it. "move  101 5,0" gives three words.
            string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            // Only the command word ignores case. Arguments such as "rail", "profile" and handles
            // are compared exactly as typed.
            switch (w[0].ToUpperInvariant())
            {
                case "ALIGNMENT": AddAlignment(w); break;
                case "LIST": List(); break;
                case "CDTURNOUT": CdTurnoutCommand.AddTurnout(); break;
                case "CDTURNOUTEDIT": CdTurnoutCommand.EditTurnout(); break;
                // "move 101 5,-2" moves the reference by (5, -2), and the notice carries flag 1.
                case "MOVE": Change(w[1], 1, r => { Point3DMgd d = Point(w[2]); r.Move(d.x, d.y); }); break;
                // The angle is typed in degrees and added in radians: "rotate 101 90" adds π/2.
                case "ROTATE": Change(w[1], 2, r => r.Rotate(Number(w[2]) * Math.PI / 180)); break;
                case "VERTEX": ChangeVertex(w); break;
                // Convert.ToInt32 in base 16 accepts the "0x" prefix, so "0x1F" stores 31.
                case "SETVAR": Drawing.SysVars[w[1]] = Convert.ToInt32(w[2], w[2].StartsWith("0x") ? 16 : 10); break;
                default: Console.WriteLine("Unknown command: " + w[0]); break;
            }
        }

        /// <summary>
        /// The invariant culture keeps '.' as the decimal point whatever the machine's locale.
        /// </summary>
        static double Number(string s) { return double.Parse(s, CultureInfo.InvariantCulture); }

        static Point3DMgd Point(string s)
        {
            double[] v = s.Split(',').Select(Number).ToArray();
            // A missing z is 0; values after the third are ignored.
            return new Point3DMgd(v[0], v[1], v.Length > 2 ? v[2] : 0);
        }

        /// <summary>
        /// Shows at most three decimals and drops trailing zeros: 12.50 gives "12.5".
        /// </summary>
        static string Text(double v) { return v.ToString("0.###", CultureInfo.InvariantCulture); }

        /// <summary>alignment NAME rail|road SPEED x,y x,y ... [profile chainage,elevation ...]</summary>
        static void AddAlignment(string[] w)
        {
            // For "alignment A rail 100 0,0 50,0 profile 0,10 50,12", profile is 6. Words 4 and 5
            // become vertices, and words from 7 on become profile points.
            int profile = Array.IndexOf(w, "profile");
            int end = profile < 0 ? w.Length : profile;
            Alignment a = Drawing.AddAlignment(w[1], w[2] == "rail", Number(w[3]), 0, w.Skip(4).Take(end - 4).Select(Point).ToArray());
            // Array.IndexOf gives -1 when the word is absent, so no profile is set.
            if (profile > 0) Drawing.SetProfile(a, w.Skip(profile + 1).Select(Point).ToArray());
            Console.WriteLine("Alignment " + a.Name + ": " + a.Handle);
        }

        /// <summary>move HANDLE dx,dy / rotate HANDLE degrees: the user's change, then the host's notice.</summary>
        static void Change(string handle, int flag, Action<BlockReference> change)
        {
            // Handles are uppercase hex and are matched exactly, so a lowercase handle is not
            // found.
            BlockReference r = Drawing.Find(handle) as BlockReference;
            if (r == null)
            {
                Console.WriteLine("No block reference " + handle);
                return;
            }
            // The drawing is changed first, then the plug-in is told, as the host would do after
            // the user's edit.
            change(r);
            CdTurnoutCommand.Update(new IEntityIDMgd(r), flag, flag == 1 ? "MOVE" : "ROTATE", "");
        }

        /// <summary>vertex NAME INDEX x,y: moves an alignment's vertex, then the host's notice.</summary>
        static void ChangeVertex(string[] w)
        {
            Alignment a = Drawing.Entities.OfType<Alignment>().FirstOrDefault(e => e.Name == w[1]);
            if (a == null)
            {
                Console.WriteLine("No alignment " + w[1]);
                return;
            }
            // The index is zero-based and replaces that vertex outright.
            a.Vertices[int.Parse(w[2])] = Point(w[3]);
            CdTurnoutCommand.Update(Drawing.IdOf(a), 1, "GRIP_STRETCH", a.InternalName);
        }

        static void List()
        {
            foreach (Entity e in Drawing.Entities)
            {
                string s = e.Handle + " " + e.Type;
                if (e is Alignment)
                {
                    Alignment a = (Alignment)e;
                    s += " " + a.Name + " (" + a.InternalName + ") " + (a.Kind == 0 ? "rail" : "road") + " " + Text(a.StartProg) + "-" + Text(a.EndProg) + " " + Text(a.Speed) + " km/h";
                }
                if (e is BlockReference)
                {
                    BlockReference r = (BlockReference)e;
                    // Rotation is kept in radians and listed in degrees.
                    s += " " + r.Block + " at " + r.Position + " rotation " + Text(r.Rotation * 180 / Math.PI) + " layer " + r.Layer;
                    s += string.Concat(r.Attributes.Select(t => " " + t.Tag + "=\"" + t.Text + "\" at " + t.Position));
                }
                foreach (var x in e.XData)
                    s += " xdata " + string.Join(" | ", x.Value.Select(d => d.Value is double ? Text((double)d.Value) : d.Value));
                Console.WriteLine(s);
            }
        }
    }
}
