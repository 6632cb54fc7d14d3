// Stand-in for the host CAD's drawing: the one current drawing, kept in memory, that the stand-in
// API reads and writes. Not the host's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quatania.GenericDatoMgd;
using Quatania.CADInterfaceMgd;

namespace HostStandIn
{
    public class Entity
    {
        public string Handle = "";
        public string Type = "";
        public Dictionary<string, CADDatoArrayMgd> XData = new Dictionary<string, CADDatoArrayMgd>();
    }

    public class AttributeReference
    {
        public string Tag = "";
        public string Text = "";
        public Point3DMgd Position = new Point3DMgd();
        public double Angle;
    }

    public class BlockReference : Entity
    {
        public string Block = "";
        public Point3DMgd Position = new Point3DMgd();
        public double Rotation;
        public string Layer = "";
        public List<AttributeReference> Attributes = new List<AttributeReference>();

        public BlockReference() { Type = "INSERT"; }

        /// <summary>The user's move: the reference and its attributes go by (dx, dy).</summary>
        public void Move(double dx, double dy)
        {
            foreach (Point3DMgd p in Attributes.Select(a => a.Position).Concat(new[] { Position }))
            {
                p.x += dx;
                p.y += dy;
            }
        }

        /// <summary>The user's rotation about the insertion point, attributes included.</summary>
        public void Rotate(double angle)
        {
            Rotation += angle;
            foreach (AttributeReference a in Attributes)
            {
                double dx = a.Position.x - Position.x, dy = a.Position.y - Position.y;
                a.Position.x = Position.x + dx * Math.Cos(angle) - dy * Math.Sin(angle);
                a.Position.y = Position.y + dx * Math.Sin(angle) + dy * Math.Cos(angle);
                a.Angle += angle;
            }
        }
    }

    /// <summary>A polyline; a project profile keeps (chainage, elevation) as its points.</summary>
    public class Polyline : Entity
    {
        public List<Point3DMgd> Points = new List<Point3DMgd>();

        public Polyline() { Type = "POLYLINE"; }

        /// <summary>Value at x, linear between points (held at the ends), and that segment's slope.</summary>
        public double ValueAt(double x, out double slope)
        {
            slope = 0;
            if (Points.Count == 0) return 0;
            int i = 0;
            while (i < Points.Count - 2 && x > Points[i + 1].x) i++;
            if (Points.Count == 1) return Points[0].y;
            Point3DMgd a = Points[i], b = Points[i + 1];
            slope = (b.y - a.y) / (b.x - a.x);
            double t = Math.Max(0, Math.Min(1, (x - a.x) / (b.x - a.x)));
            return a.y + t * (b.y - a.y);
        }
    }

    public class Alignment : Entity
    {
        public string Name = "";
        public string InternalName = "";
        /// <summary>trTIPO: 0 is a rail alignment.</summary>
        public int Kind;
        public double StartProg;
        public double Speed;
        public List<Point3DMgd> Vertices = new List<Point3DMgd>();
        public Polyline Profile;

        public Alignment() { Type = "CDTRACCIATO"; }

        private double SegmentLength(int i) { return Math.Sqrt(Math.Pow(Vertices[i + 1].x - Vertices[i].x, 2) + Math.Pow(Vertices[i + 1].y - Vertices[i].y, 2)); }

        public double EndProg { get { return StartProg + Enumerable.Range(0, Vertices.Count - 1).Sum(SegmentLength); } }

        public double Elevation(double prog)
        {
            double slope;
            return Profile == null ? 0 : Profile.ValueAt(prog, out slope);
        }

        /// <summary>Projects pt on the alignment; false when the nearest point is an end beyond which pt lies.</summary>
        public bool Project(Point3DMgd pt, out double prog, out double offset, out Point3DMgd foot, out double dir)
        {
            prog = offset = dir = 0;
            foot = null;
            bool inside = true;
            double best = double.MaxValue, along = StartProg;
            for (int i = 0; i < Vertices.Count - 1; i++)
            {
                Point3DMgd a = Vertices[i], b = Vertices[i + 1];
                double len = SegmentLength(i), ux = (b.x - a.x) / len, uy = (b.y - a.y) / len;
                double s = (pt.x - a.x) * ux + (pt.y - a.y) * uy, sc = Math.Max(0, Math.Min(len, s));
                double fx = a.x + sc * ux, fy = a.y + sc * uy;
                double dist = Math.Sqrt(Math.Pow(pt.x - fx, 2) + Math.Pow(pt.y - fy, 2));
                if (dist < best)
                {
                    best = dist;
                    prog = along + sc;
                    offset = (pt.y - a.y) * ux - (pt.x - a.x) * uy;
                    foot = new Point3DMgd(fx, fy, Elevation(prog));
                    dir = Math.Atan2(uy, ux);
                    inside = !((i == 0 && s < 0) || (i == Vertices.Count - 2 && s > len));
                }
                along += len;
            }
            return inside;
        }

        /// <summary>Point and direction at a chainage; false outside the range (then at the nearest end).</summary>
        public bool AtProg(double prog, out Point3DMgd pt, out double dir)
        {
            double along = StartProg, p = Math.Max(StartProg, Math.Min(EndProg, prog));
            int i = 0;
            while (i < Vertices.Count - 2 && p > along + SegmentLength(i)) along += SegmentLength(i++);
            Point3DMgd a = Vertices[i], b = Vertices[i + 1];
            double len = SegmentLength(i), t = (p - along) / len;
            pt = new Point3DMgd(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), Elevation(p));
            dir = Math.Atan2(b.y - a.y, b.x - a.x);
            return p == prog;
        }
    }

    /// <summary>The current drawing, its tables and the host's settings.</summary>
    public static class Drawing
    {
        public static List<Entity> Entities = new List<Entity>();
        /// <summary>Block table: block name -> attribute tags.</summary>
        public static Dictionary<string, List<string>> Blocks = new Dictionary<string, List<string>>();
        public static HashSet<string> Layers = new HashSet<string>();
        public static Dictionary<string, int> SysVars = new Dictionary<string, int>();
        public static int LockCount;
        private static int nextHandle;

        /// <summary>The host's install folder: the setting CD_PATH, else the stand-in's own beside this assembly.</summary>
        public static string CDPath = Environment.GetEnvironmentVariable("CD_PATH") ??
            Path.Combine(Path.GetDirectoryName(typeof(Drawing).Assembly.Location), "install") + Path.DirectorySeparatorChar;

        static Drawing() { Reset(); }

        public static void Reset()
        {
            Entities.Clear();
            Blocks.Clear();
            Layers.Clear();
            SysVars.Clear();
            SysVars["CD-CGENUPDATE1"] = 0;
            LockCount = 0;
            nextHandle = 0x100;
        }

        public static T Add<T>(T e) where T : Entity
        {
            e.Handle = (nextHandle++).ToString("X");
            Entities.Add(e);
            return e;
        }

        public static Entity Find(string handle) { return Entities.FirstOrDefault(e => e.Handle == handle); }

        /// <summary>The typed id of an entity: block references get an IBlockRefIDMgd.</summary>
        public static IEntityIDMgd IdOf(Entity e) { return e is BlockReference ? new IBlockRefIDMgd(e) : new IEntityIDMgd(e); }

        public static Alignment AddAlignment(string name, bool rail, double speed, double startProg, params Point3DMgd[] vertices)
        {
            return Add(new Alignment { Name = name, InternalName = "TR" + nextHandle.ToString("X"), Kind = rail ? 0 : 1,
                Speed = speed, StartProg = startProg, Vertices = vertices.ToList() });
        }

        public static void SetProfile(Alignment a, params Point3DMgd[] points)
        {
            a.Profile = Add(new Polyline { Points = points.ToList() });
        }

        /// <summary>A pick typed at the command line: the prompt is written, null when cancelled.</summary>
        public static string ReadPick(string prompt)
        {
            Console.Write(prompt + " ");
            string line = Console.In.ReadLine();
            Console.WriteLine(line);
            return string.IsNullOrWhiteSpace(line) ? null : line.Trim();
        }
    }
}
