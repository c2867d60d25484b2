// Stand-in for the CAD engine (VectorDraw.*): geometry, the polyline, the document with its layout
// and entities, and the user-input utility, which reads the user's replies from standard input,
// one line each, and writes the prompts to standard output. It draws nothing: a render keeps the
// figures it is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VectorDraw.Actions;
using VectorDraw.Geometry;
using VectorDraw.Professional.vdCollections;
using VectorDraw.Professional.vdFigures;
using VectorDraw.Professional.vdObjects;
using VectorDraw.Professional.vdPrimaries;
using VectorDraw.Render;

namespace VectorDraw.Geometry
{
    public class gPoint
    {
        public double x, y, z;
        public gPoint() { }
        public gPoint(double x, double y, double z = 0) { this.x = x; this.y = y; this.z = z; }
    }

    public class gPoints : List<gPoint> { }

    public class Vertex : gPoint
    {
        public Vertex(gPoint p) : base(p.x, p.y, p.z) { }
        public double Bulge { get; set; }
    }

    public class Vertexes : List<Vertex>
    {
        /// <summary>Adds a new vertex at the point; the point itself is not kept.</summary>
        public void Add(gPoint p) => base.Add(new Vertex(p));
    }

    /// <summary>The box spanned by two corners, in either order.</summary>
    public class Box
    {
        public Box(gPoint p1, gPoint p2)
        {
            Left = Math.Min(p1.x, p2.x);
            Right = Math.Max(p1.x, p2.x);
            Bottom = Math.Min(p1.y, p2.y);
            Top = Math.Max(p1.y, p2.y);
        }
        public double Left { get; }
        public double Right { get; }
        public double Bottom { get; }
        public double Top { get; }
        public double Width => Right - Left;
        public double Height => Top - Bottom;
    }

    /// <summary>A translation.</summary>
    public class Matrix
    {
        double dx, dy, dz;
        public void TranslateMatrix(double x, double y, double z) { dx += x; dy += y; dz += z; }
        public void Transform(gPoint p) { p.x += dx; p.y += dy; p.z += dz; }
    }

    public static class Globals
    {
        public static double DegreesToRadians(double degrees) => degrees * Math.PI / 180;

        /// <summary>n points on the circle of radius r at the origin, from sa in steps of (ea - sa) / n.</summary>
        public static gPoints GetArcSamplePoints(int n, double r, double sa, double ea) => GetEllipseSamplePoints(n, r, r, sa, ea);

        /// <summary>The same on the ellipse x = rx cos t, y = ry sin t.</summary>
        public static gPoints GetEllipseSamplePoints(int n, double rx, double ry, double sa, double ea)
        {
            var pts = new gPoints();
            for (int i = 0; i < n; i++)
            {
                double t = sa + i * (ea - sa) / n;
                pts.Add(new gPoint(rx * Math.Cos(t), ry * Math.Sin(t)));
            }
            return pts;
        }
    }
}

namespace VectorDraw.Render
{
    /// <summary>Keeps what is drawn into it.</summary>
    public class vdRender
    {
        public List<vdPolyline> Figures { get; } = new List<vdPolyline>();
    }
}

namespace VectorDraw.Professional.vdPrimaries
{
    public class vdColor
    {
        public int ColorIndex { get; set; }
    }
}

namespace VectorDraw.Professional.vdFigures
{
    public class vdPolyline
    {
        public Vertexes VertexList { get; set; } = new Vertexes();
        public vdColor PenColor { get; } = new vdColor();
        /// <summary>The stand-in document has no defaults to hand on, so the figure needs no link to it.</summary>
        public void SetUnRegisterDocument(vdDocument doc) { }
        public void setDocumentDefaults() { }
        public void Transformby(Matrix matrix) => VertexList.ForEach(matrix.Transform);
        /// <summary>Hands the figure to the render.</summary>
        public void Draw(vdRender render) => render.Figures.Add(this);
        /// <summary>Nothing is painted, so nothing is to be repainted.</summary>
        public void Invalidate() { }
    }
}

namespace VectorDraw.Professional.vdCollections
{
    public class vdEntities : List<vdPolyline>
    {
        public void AddItem(vdPolyline figure) => Add(figure);
    }
}

namespace VectorDraw.Professional.vdObjects
{
    public class vdDocument
    {
        public delegate void ActionDrawEventHandler(object sender, object action, bool isHideMode, ref bool cancel);
        public event ActionDrawEventHandler OnActionDraw;

        public vdDocument()
        {
            ActionUtility = new ActionUtility(this);
            ActiveLayOut = new vdLayout(ActionUtility);
        }
        public ActionUtility ActionUtility { get; }
        public vdLayout ActiveLayOut { get; }
        /// <summary>Shows the text on the command line; null or empty clears it.</summary>
        public void Prompt(string text)
        {
            if (!string.IsNullOrEmpty(text)) Console.WriteLine(text);
        }
        public void Redraw(bool regen) { }
        internal void DrawAction(BaseAction action)
        {
            bool cancel = false;
            OnActionDraw?.Invoke(this, action, false, ref cancel);
        }
    }

    public class vdLayout
    {
        internal vdLayout(ActionUtility actionUtility) { ActionUtility = actionUtility; }
        public ActionUtility ActionUtility { get; }
        /// <summary>The last user action, kept after it ends.</summary>
        public BaseAction OverAllActiveAction { get; internal set; }
        public vdEntities Entities { get; } = new vdEntities();
    }
}

namespace VectorDraw.Actions
{
    public class BaseAction
    {
        public gPoint ReferencePoint { get; set; }
        public gPoint MouseLocation { get; set; }
        public vdRender Render { get; set; }
    }

    public class ActionGetRefPoint : BaseAction { }

    /// <summary>Reads the user's replies from standard input: "x,y" is a picked point.</summary>
    public class ActionUtility
    {
        readonly vdDocument document;
        string[] acceptedValues = new string[0];
        string defaultValue;

        public ActionUtility(vdDocument document) { this.document = document; }

        /// <summary>Each value lists a name and its aliases, such as "Distance;D;d".</summary>
        public void SetAcceptedStringValues(string[] values, string defaultValue)
        {
            acceptedValues = values;
            this.defaultValue = defaultValue;
        }

        /// <summary>
        /// A point, the name of an accepted value, the default for an empty reply, any other text
        /// as it is, or null at the end of input.
        /// </summary>
        public object getUserPoint()
        {
            string line = Console.ReadLine();
            if (line == null) return null;
            if (line.Trim().Length == 0) return defaultValue;
            object point = ParsePoint(line);
            var names = acceptedValues.Select(v => v.Split(';')).FirstOrDefault(v => v.Contains(line.Trim()));
            return point ?? names?[0] ?? line;
        }

        public string getUserString() => Console.ReadLine();

        /// <summary>
        /// Reads the second point; before returning it, the document draws the action that rubber
        /// bands from the reference point, and that action stays the layout's active one.
        /// </summary>
        public object getUserRefPointLine(gPoint reference)
        {
            var point = ParsePoint(Console.ReadLine());
            if (point == null) return null;
            var action = new ActionGetRefPoint { ReferencePoint = reference, MouseLocation = point, Render = new vdRender() };
            document.ActiveLayOut.OverAllActiveAction = action;
            document.DrawAction(action);
            return point;
        }

        static gPoint ParsePoint(string line)
        {
            var parts = (line ?? "").Split(',');
            double x, y;
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return new gPoint(x, y);
            return null;
        }
    }
}
