// Stand-in for the road and rail design add-on's managed API (CDEngineeringMix, CDGeometryMix,
// CDFoundationMix, CDTranslatorMgd): alignments, their standard and profile, computed from the
// in-memory drawing of HostStandIn.Drawing. Numeric codes are this stand-in's own choice. Not the
// add-on's code.
using HostStandIn;
using Quatania.CADInterfaceMgd;
using Quatania.GenericDatoMgd;

namespace Quatania.CDFoundationMix
{
    public enum CDFoundation { CD_OK = 1 }

    public class ICDObjectMgd
    {
        /// <summary>Releases the object; the stand-in's objects hold nothing beyond managed memory.</summary>
        public void liberaPtr() { }
    }
}

namespace Quatania.CDTranslatorMgd
{
    /// <summary>The messages stay in the add-on's source language: there are no translation tables here.</summary>
    public class IDizionarioMgd
    {
        public string TrMsg(string text) { return text; }
    }

    public class IDizionarioFactoryMgd
    {
        public static IDizionarioFactoryMgd getFactory() { return new IDizionarioFactoryMgd(); }

        public object getDizionario(string module) { return new IDizionarioMgd(); }
    }
}

namespace Quatania.CDGeometryMix
{
    public class IPolilinea
    {
        internal readonly Polyline Polyline;

        public IPolilinea(Polyline polyline) { Polyline = polyline; }

        public void GetEntityId(ref IEntityIDMgd id) { id = Drawing.IdOf(Polyline); }
    }
}

namespace Quatania.CDEngineeringMix
{
    public enum CD_TURNOUT_DATI { ctrWNAME = CADDefine.TR_TAG }
    public enum EngineeringMixClass { PROFILOCOLLECTIONMGD = 1, PROFILOMGD = 2 }
    public enum EngineeringPrincipiClass { QUOTAASSE = 1, PENDENZA = 2 }
}

namespace Quatania.CDEngineeringMix.GestOggetto
{
    /// <summary>The profile's sheet object.</summary>
    public class IGestioneOggettoMgd
    {
        internal readonly Polyline Profile;

        public IGestioneOggettoMgd(Polyline profile) { Profile = profile; }
    }
}

namespace Quatania.CDEngineeringMix.Norma
{
    public class INormaMgd
    {
        private readonly double speed;

        public INormaMgd(double speed) { this.speed = speed; }

        /// <summary>Code 1003: the reference (design) speed in km/h.</summary>
        public int getDato(int code, DatoMgd d)
        {
            if (code != 1003) return 0;
            d.reale = speed;
            return 1;
        }
    }
}

namespace Quatania.CDEngineeringMix.Profilo
{
    using Quatania.CDEngineeringMix.GestOggetto;
    using Quatania.CDFoundationMix;

    public class IProfiloFactoryMgd
    {
        public static IProfiloFactoryMgd getFactory(int kind) { return new IProfiloFactoryMgd(); }

        public ICDObjectMgd getProfilo(int kind) { return new IProfilo(); }
    }

    /// <summary>A project profile: elevation and slope by chainage, loaded from its polyline.</summary>
    public class IProfilo : ICDObjectMgd
    {
        private Polyline polyline;

        public int caricaDaId(IEntityIDMgd id)
        {
            polyline = id != null && id.IsValid() ? id.Entity as Polyline : null;
            return polyline == null ? 0 : 1;
        }

        public void setCartiglio(IGestioneOggettoMgd sheet) { }

        public int getDato(double prog, DatoMgd d)
        {
            double slope;
            double elevation = polyline.ValueAt(prog, out slope);
            if (d.codice == (int)EngineeringPrincipiClass.QUOTAASSE) d.reale = elevation;
            else if (d.codice == (int)EngineeringPrincipiClass.PENDENZA) d.reale = slope;
            else return 0;
            return 1;
        }
    }
}

namespace Quatania.CDEngineeringMix.Tracciato
{
    using Quatania.CDEngineeringMix.GestOggetto;
    using Quatania.CDEngineeringMix.Norma;
    using Quatania.CDFoundationMix;
    using Quatania.CDGeometryMix;

    public enum CD_TRACCIATO_DATI { trTIPO = 22401, trNOME_INTERNO = 22403 }
    public enum CD_TIPO_TRACCIATO { CD_TRAC_CIVIL = 1 }

    public class ITracciatoFactoryMgd
    {
        public static ITracciatoFactoryMgd getFactory(int kind) { return new ITracciatoFactoryMgd(); }

        /// <summary>Reads an alignment's name: that alignment, loaded; null when cancelled or unknown.</summary>
        public ITracciato selezionaTracciato(string prompt, int flags, int mode)
        {
            string name = Drawing.ReadPick(prompt);
            Alignment a = Drawing.Entities.Find(e => e is Alignment && ((Alignment)e).Name == name) as Alignment;
            return a == null ? null : new ITracciato { Alignment = a };
        }

        public ICDObjectMgd getTracciato(int kind) { return new ITracciato(); }
    }

    public class ITracciato : ICDObjectMgd
    {
        internal Alignment Alignment;

        public int caricaDaId(IEntityIDMgd id)
        {
            Alignment = id != null && id.IsValid() ? id.Entity as Alignment : null;
            return Alignment == null ? 0 : 1;
        }

        public int getTipoTracciato() { return (int)CD_TIPO_TRACCIATO.CD_TRAC_CIVIL; }

        /// <summary>22400 name, trNOME_INTERNO, 22153 start and 22154 end chainage, trTIPO (0 rail).</summary>
        public int getDato(DatoMgd d)
        {
            switch (d.codice)
            {
                case 22400: d.stringa = Alignment.Name; break;
                case (int)CD_TRACCIATO_DATI.trNOME_INTERNO: d.stringa = Alignment.InternalName; break;
                case 22153: d.reale = Alignment.StartProg; break;
                case 22154: d.reale = Alignment.EndProg; break;
                case (int)CD_TRACCIATO_DATI.trTIPO: d.intero = Alignment.Kind; break;
                default: return 0;
            }
            return 1;
        }

        public int getDatiSuPunto(Point3DMgd pt, ref double prog, ref double d, Point3DMgd p, ref double ang, Point3DMgd pt2, ref double h)
        {
            Point3DMgd foot;
            bool inside = Alignment.Project(pt, out prog, out d, out foot, out ang);
            h = Fill(foot, p, pt2);
            return inside ? 1 : 0;
        }

        public int getDatiSuPunto(Point3DMgd pt, ref double prog)
        {
            double d = 0, ang = 0, h = 0;
            return getDatiSuPunto(pt, ref prog, ref d, new Point3DMgd(), ref ang, new Point3DMgd(), ref h);
        }

        public int getDatiAProg(double prog, Point3DMgd p, ref double ang, Point3DMgd p1, ref double h)
        {
            Point3DMgd pt;
            bool inside = Alignment.AtProg(prog, out pt, out ang);
            h = Fill(pt, p, p1);
            return inside ? 1 : 0;
        }

        /// <summary>Copies the point into the caller's points; gives its elevation.</summary>
        private static double Fill(Point3DMgd from, params Point3DMgd[] to)
        {
            foreach (Point3DMgd q in to)
            {
                q.x = from.x;
                q.y = from.y;
                q.z = from.z;
            }
            return from.z;
        }

        public INormaMgd getNormativa(double prog) { return new INormaMgd(Alignment.Speed); }

        public IGestioneOggettoMgd getCartiglioProfilo()
        {
            return Alignment.Profile == null ? null : new IGestioneOggettoMgd(Alignment.Profile);
        }

        /// <summary>The project profile's polyline (null without profile); no second profile here.</summary>
        public void getCopiaProfiliProgetto(out IPolilinea project, out IPolilinea other, IGestioneOggettoMgd sheet)
        {
            project = Alignment.Profile == null ? null : new IPolilinea(Alignment.Profile);
            other = null;
        }
    }
}
