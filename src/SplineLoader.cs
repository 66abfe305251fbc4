using UnityEngine;
using System.Xml;
using System.Globalization;


/// <summary>
/// Builds a spline from track XML in a single forward pass, holding the in-vector, knot and
/// out-vector read so far.
/// </summary>
public class SplineLoader{
    private Spline spline;
    private Point2D invec;
    private Point2D outvec;
    private Point2D knot;
    private int numPointsLoaded;

    /// <summary>
    /// Constructor for SplineLoader object.
    /// </summary>
    public SplineLoader(){}

    /// <summary>
    /// Sets the spline.
    /// </summary>
    /// <param name="spline">Spline.</param>
    public void setSpline(Spline spline){
        this.spline = spline;
    }

    /// <summary>
    /// Process the specified file into the specified spline.
    /// </summary>
    /// <param name="file">File.</param>
    /// <param name="spline">Spline.</param>
    public void process(TextAsset @file, Spline spline){
        this.spline = spline;
        this.process(@file);
    }

    /// <summary>
    /// Process the specified file.
    /// </summary>
    /// <param name="file">File.</param>
    public void process(TextAsset @file){
        XmlReader document = XmlReader.Create(new System.IO.StringReader(@file.ToString()));
        this.startDocument();
        while (document.Read()) {
            switch (document.NodeType) {
            case System.Xml.XmlNodeType.Element:
                this.startElement(document);
                break;

            case System.Xml.XmlNodeType.Text:
                break;

            case System.Xml.XmlNodeType.XmlDeclaration:
            case System.Xml.XmlNodeType.ProcessingInstruction:
                break;

            case System.Xml.XmlNodeType.Comment: 
                break;

            case System.Xml.XmlNodeType.EndElement: 
                this.endElement(document);
                break;

            case System.Xml.XmlNodeType.Whitespace: 
                break;
            }
        }
        this.endDocument();
    }

    /// <summary>
    /// Start the document.
    /// </summary>
    public void startDocument(){}

    /// <summary>
    /// End the document.
    /// </summary>
    public void endDocument(){}

    /// <summary>
    /// Start the element read by the given XmlReader object.
    /// </summary>
    /// <param name="document">Document.</param>
    public void startElement(XmlReader document){
        string local = document.LocalName;
        if (local == "line"){
            spline.setName(document.GetAttribute("name"));
            // A line element must carry a closed attribute. Only the exact text "true" closes the
            // spline.
            spline.setClosed(document.GetAttribute("closed").Equals("true"));
        }
        // Only elements with exactly three attributes are read as points.
        if (document.AttributeCount == 3){
            if (local == "knot"){
                numPointsLoaded++;
                knot = new Point2D.Double(TrackLoader.xConv(double.Parse(document.GetAttribute("x"), CultureInfo.InvariantCulture)), TrackLoader.yConv(double.Parse(document.GetAttribute("y"), CultureInfo.InvariantCulture)));
            }
            if (local == "invec"){
                numPointsLoaded++;
                invec = new Point2D.Double(TrackLoader.xConv(double.Parse(document.GetAttribute("x"), CultureInfo.InvariantCulture)), TrackLoader.yConv(double.Parse(document.GetAttribute("y"), CultureInfo.InvariantCulture)));
            }
            if (local == "outvec"){
                numPointsLoaded++;
                outvec = new Point2D.Double(TrackLoader.xConv(double.Parse(document.GetAttribute("x"), CultureInfo.InvariantCulture)), TrackLoader.yConv(double.Parse(document.GetAttribute("y"), CultureInfo.InvariantCulture)));
            }
            // Every third point read adds a knot, so a knot's three point elements must appear
            // together. The order among them does not matter.
            if (this.numPointsLoaded > 2){
                spline.addKnot(invec, knot, outvec);
                numPointsLoaded = 0;
            }
        }
    }

    /// <summary>
    /// Ends the element read by the given XmlReader object.
    /// </summary>
    /// <param name="document">Document.</param>
    public void endElement(XmlReader document){
    }
}
