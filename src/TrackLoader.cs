/*
 * Builds a Track from an XML track description by streaming its elements and dispatching on
 * element name. While a line element is open, every nested element is forwarded to the
 * SplineLoader, which fills in the current RacingLine. Closing the line discretises it and
 * registers it as the next racing channel. The first line becomes the main line, and later lines
 * and points are placed as a Progress on it, so it must appear before them. The line named line1
 * sets the range searched for pit and speed-limit points, so it must precede them.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Globalization;

public class TrackLoader {
	private Track trackClass;
	/// <summary>
	/// Index given to the next finished line; the first line becomes channel 0.
	/// </summary>
	private int racingChannelsAdded = 0;
	private SplineLoader splineLoaderClass;
	/// <summary>
	/// True between a line's start and end tags; while set, elements are routed to the
	/// SplineLoader.
	/// </summary>
	private bool loadingSpline = false;
	private RacingLine mainLine;
	private bool mainLineLoaded = false;
	private RacingLine currentLine;
	/// <summary>
	/// Main-line progress range of the line named line1. It stays at zero until that line is read,
	/// and pit searches use it as their bounds.
	/// </summary>
	private Progress pitLaneStart = new Progress(0);
	private Progress pitLaneEnd = new Progress(0);

	public TrackLoader() {
	}

	/// <summary>
	/// Scales an XML x coordinate by one tenth, so 250 becomes 25.
	/// </summary>
	public static double xConv(double x) {
		return x*0.1;
	}
	
	/// <summary>
	/// Scales by one tenth and negates, so y 250 becomes -25.
	/// </summary>
	public static double yConv(double y) {
		return -y*0.1;
	}

	/// <summary>
	/// Only the track and the SplineLoader are replaced here. A second call on the same loader
	/// keeps the channel counter and main-line state from the first call.
	/// </summary>
	public void process(TextAsset file, Track track) {
		this.trackClass = track;
		this.splineLoaderClass = new SplineLoader();
		parse (file);
	}

	enum TrackLoadError {
		LINE_0_NOT_FIRST
	}
	
	private void parse(TextAsset file) {
		// Reads the whole asset text as one string and walks it node by node. Text, declarations,
		// processing instructions and comments are ignored.
		XmlReader reader = XmlReader.Create(new StringReader(file.ToString()));
		startDocument ();
		
		while (reader.Read()) 
		{
			switch (reader.NodeType)
			{
			// Self-closing elements produce no EndElement node, so endElement only sees elements
			// written with a closing tag.
			case XmlNodeType.Element:
				startElement(reader);
				break;
			case XmlNodeType.Text:
				break;
			case XmlNodeType.XmlDeclaration:
			case XmlNodeType.ProcessingInstruction:
				break;
			case XmlNodeType.Comment:
				break;
			case XmlNodeType.EndElement:
				endElement(reader);
				break;
			}
		}
		
		endDocument ();
	}
    
	public void startDocument() {
	}
    
	public void endDocument()
	{
	}
    
	public void startElement(XmlReader document)
	{
		string elementName = document.LocalName;
		// Inside a line everything goes to the SplineLoader, even elements named like the
		// track-level ones handled below.
		if (loadingSpline) {
			splineLoaderClass.startElement (document);
		} else {
			if (elementName.Equals ("track")) {
				trackClass.setName (document.GetAttribute ("name"));
				// Numbers are parsed with the invariant culture, so a decimal point reads the same
				// under any system locale.
				trackClass.setLengthKm (float.Parse (document.GetAttribute ("lengthKm"), CultureInfo.InvariantCulture));
				trackClass.setLinesVisible (document.GetAttribute ("drawLines").Equals ("true"));
			} else if (elementName.Equals ("line")) {
				loadingSpline = true;
				if (!mainLineLoaded) {
					currentLine = new RacingLine ();
					mainLine = currentLine;
				} else {
					// A later line is placed on the main line by projecting its start and end
					// points onto it.
					Point2D startPoint = new Point2D.Double (xConv (double.Parse (document.GetAttribute ("startx"), CultureInfo.InvariantCulture)), yConv (double.Parse (document.GetAttribute ("starty"), CultureInfo.InvariantCulture)));
					Point2D endPoint = new Point2D.Double (xConv (double.Parse (document.GetAttribute ("endx"), CultureInfo.InvariantCulture)), yConv (double.Parse (document.GetAttribute ("endy"), CultureInfo.InvariantCulture)));
					Progress lineStart = mainLine.getProgressNearPoint2D (startPoint);
					Progress lineEnd = mainLine.getProgressNearPoint2D (endPoint);
					if (document.GetAttribute ("name").Equals ("line1")) {
						pitLaneStart = lineStart;
						pitLaneEnd = lineEnd;
					}
					currentLine = new RacingLine (lineStart, lineEnd);
				}
				// Hull bounds use the same conversion as points. Because yConv negates, raw miny
				// 10 and maxy 20 arrive as -1 and -2.
				currentLine.setHull (xConv (float.Parse (document.GetAttribute ("minx"), CultureInfo.InvariantCulture)), xConv (float.Parse (document.GetAttribute ("maxx"), CultureInfo.InvariantCulture)), yConv (float.Parse (document.GetAttribute ("miny"), CultureInfo.InvariantCulture)), yConv (float.Parse (document.GetAttribute ("maxy"), CultureInfo.InvariantCulture)));
				splineLoaderClass.setSpline (currentLine);
				// The line element itself is forwarded too, so the SplineLoader sees the opening
				// tag.
				splineLoaderClass.startElement (document);
			} else if (elementName == "point") {
				string pointName = document.GetAttribute ("name");
				if (pointName.StartsWith ("grid")) {
					// The number after the prefix becomes the id, so grid12 gives grid id 12. A
					// non-numeric suffix makes int.Parse throw FormatException.
					int gridId = int.Parse (pointName.Substring (4));
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					trackClass.addGridPosition (gridId, mainLine.getProgressNearPoint2D (new Point2D.Double (x, y)));
					trackClass.addGridPoint (gridId, new Point2D.Double (x, y));
				} else if (pointName.StartsWith ("pit")) {
					int pitId = int.Parse (pointName.Substring (3));
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					// Pit points are searched only within the pit lane range taken from line1.
					trackClass.addPitPosition (pitId, mainLine.getProgressNearPoint2DBetween (new Point2D.Double (x, y), pitLaneStart, pitLaneEnd));
					trackClass.addPitPoint (pitId, new Point2D.Double (x, y));
				} else if (pointName.StartsWith ("startline")) {
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					trackClass.setStartLine (mainLine.getProgressNearPoint2D (new Point2D.Double (x, y)));
					trackClass.startLinePoint = new Point2D.Double (x, y);
				} else if (pointName.StartsWith ("finishline")) {
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					// Stored as one minus the interpolated position on the main line, and set as
					// both limits of that line.
					Progress p = new Progress (1.0 - mainLine.getInterpolatedSNearPoint2D(new Point2D.Double (x, y)));
					mainLine.setLimits (p, p);
					trackClass.finishLinePoint = new Point2D.Double (x, y);
				} else if (pointName.StartsWith ("limitstart")) {
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					trackClass.setPitSpeedLimitStart (mainLine.getProgressNearPoint2DBetween (new Point2D.Double (x, y), pitLaneStart, pitLaneEnd));
					trackClass.pitSpeedLimitStartPoint = new Point2D.Double (x, y);
				} else if (pointName.StartsWith ("limitend")) {
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					trackClass.setPitSpeedLimitEnd (mainLine.getProgressNearPoint2DBetween (new Point2D.Double (x, y), pitLaneStart, pitLaneEnd));
					trackClass.pitSpeedLimitEndPoint = new Point2D.Double (x, y);
				} else if (pointName.StartsWith ("drsstart")) {
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					// DRS points are kept as coordinates here rather than converted to a Progress.
					trackClass.setDrsStart (new Point2D.Double (x, y));
					trackClass.drsStartPoint = new Point2D.Double (x, y);
				} else if (pointName.StartsWith ("drsend")) {
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					trackClass.setDrsEnd (new Point2D.Double (x, y));
					trackClass.drsEndPoint = new Point2D.Double (x, y);
				} else if (pointName.StartsWith ("s2")) {
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					trackClass.sector2Point = new Point2D.Double (x, y);
				} else if (pointName.StartsWith ("s3")) {
					double x = xConv (double.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture));
					double y = yConv (double.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture));
					trackClass.sector3Point = new Point2D.Double (x, y);
				}
			} else if (elementName == "background") {
				// Background and position values are used raw, without the coordinate conversion
				// applied to points.
				float x = float.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture);
				float y = float.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture);
				float scale = float.Parse (document.GetAttribute ("scale"), CultureInfo.InvariantCulture);
				trackClass.setBackgroundPosition (x, y, scale);
			} else if (elementName == "position") {
				float x = float.Parse (document.GetAttribute ("x"), CultureInfo.InvariantCulture);
				float y = float.Parse (document.GetAttribute ("y"), CultureInfo.InvariantCulture);
				float scale = float.Parse (document.GetAttribute ("scale"), CultureInfo.InvariantCulture);
				float radians = float.Parse (document.GetAttribute ("radians"), CultureInfo.InvariantCulture);
				trackClass.setPosition (x, y, scale, radians);
			}
		}
	}
    
	public void endElement(XmlReader document)
	{
		string elementName = document.LocalName;
		if (elementName == "line") {
            // The line is discretised before registration and stored under the current channel
            // index. The counter then advances, and any later line is treated as a secondary line.
            currentLine.discretise(2000);
			trackClass.addRacingChannel(racingChannelsAdded, currentLine);
			this.loadingSpline = false;
			this.racingChannelsAdded++;
			mainLineLoaded = true;
		} else {
			// Closing tags outside a line are ignored.
			if (loadingSpline) {
				this.splineLoaderClass.endElement(document);
			}
		}
	}
}
