using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RacingLine : Spline{
    public Progress startProgress;
    public Progress endProgress;

    public double maxX;
    public double maxY;
    public double minX;
    public double minY;

    /// <summary>
    /// Constructor for RacingLine object.
    /// </summary>
    public RacingLine(){
        // Progress(1.0) wraps to 0, so start equals end. isAvailableAtProgress treats that as a
        // full-lap line.
        this.startProgress = new Progress(0.0);
        this.endProgress = new Progress(1.0);
    }

    /// <summary>
    /// Constructor for RacingLine object.
    /// RacingLine object with start progress and end progress limits.
    /// </summary>
    /// <param name="startProgress">Start progress.</param>
    /// <param name="endProgress">End progress.</param>
    public RacingLine(Progress startProgress, Progress endProgress){
        this.startProgress = startProgress;
        this.endProgress = endProgress;
    }

    /// <summary>
    /// Sets the limits.
    /// </summary>
    /// <param name="startProgress">Start progress.</param>
    /// <param name="endProgress">End progress.</param>
    public void setLimits(Progress startProgress, Progress endProgress){
        this.startProgress = startProgress;
        this.endProgress = endProgress;
    }

    /// <summary>
    /// Sets the hull. This is a box that contains all poses associated with this racing line.
    /// </summary>
    /// <param name="minX">Minimum x coordinate.</param>
    /// <param name="maxX">Max x coordinate.</param>
    /// <param name="minY">Minimum y coordinate.</param>
    /// <param name="maxY">Max y coordinate.</param>
    public void setHull(double minX, double maxX, double minY, double maxY){
        this.minX = minX;
        this.maxX = maxX;
        this.minY = minY;
        this.maxY = maxY;
    }

    /// <summary>
    /// Gets the start progress.
    /// </summary>
    /// <returns>The start progress.</returns>
    public Progress getStartProgress(){
        return this.startProgress;
    }

    /// <summary>
    /// Gets the end progress.
    /// </summary>
    /// <returns>The end progress.</returns>
    public Progress getEndProgress(){
        return this.endProgress;
    }

    /// <summary>
    /// Gets the pose at a given progress object.
    /// </summary>
    /// <returns>The pose at progress.</returns>
    /// <param name="progress">Progress.</param>
    public Pose2D getPoseAtProgress(Progress progress){
        return getInterpolatedPoseAtS(this.progressToS(progress));
    }

    /// <summary>
    /// Determines whether this racing line is available at progress level
    /// </summary>
    /// <returns><c>true</c> if this instance is available at progress; otherwise, <c>false</c>.</returns>
    /// <param name="progress">Progress.</param>
    public bool isAvailableAtProgress(Progress progress){
        return progress.isBetween(this.startProgress, this.endProgress, true);
    }

    /// <summary>
    /// Converts progress into a fractional value to how far a progress level is between the start and end progress limits.
    /// </summary>
    /// <returns>The to s.</returns>
    /// <param name="progress">Progress.</param>
    float progressToS(Progress progress){
        // A closed line maps progress to s as the plain forward distance from startProgress.
        if (this.closed){
            return this.startProgress.distanceTo(progress);
        } else {
            if (this.isAvailableAtProgress(progress)){
                float inProgress = this.startProgress.distanceTo(progress);
                float total = this.startProgress.distanceTo(this.endProgress);
                // Rescales into the line's span. With start 0.2 and end 0.6, progress 0.4 gives s
                // = 0.2 / 0.4 = 0.5.
                return inProgress/total;
            }else {
                // Outside the span, s clamps to whichever limit is nearer: 0 for the start, 1 for
                // the end.
                float distToStart = progress.distanceTo(this.startProgress);
                float distToEnd = this.endProgress.distanceTo(progress);
                return (distToStart<distToEnd)?0:1;
            }
        }
    }

    /// <summary>
    /// Gets the progress near point2 d.
    /// </summary>
    /// <returns>The progress near point2 d.</returns>
    /// <param name="point">Point.</param>
    public Progress getProgressNearPoint2D(Point2D point){
        // s is measured from startProgress, so adding it back gives lap progress. The Progress
        // constructor wraps any result past 1.
        return new Progress(this.getInterpolatedSNearPoint2D(point) + this.startProgress.getValue());
    }

    /// <summary>
    /// Gets the point2 d near progress.
    /// </summary>
    /// <returns>The point2 d near progress.</returns>
    /// <param name="progress">Progress.</param>
    public Point2D getPoint2DNearProgress(Progress progress){
        // Inverse of the offset in getProgressNearPoint2D, wrapped into [0, 1). For start 0.8 and
        // progress 0.1, s is 0.3.
        double posOnSpline = progress.getValue()-this.startProgress.getValue();
        posOnSpline %= 1;
        if (posOnSpline<0){
            posOnSpline++;
        }
        Pose2D points = getInterpolatedPoseAtS(posOnSpline);
        return points.position;
    }

    /// <summary>
    /// Gets the progress nearest to a point between the given limits.
    /// </summary>
    /// <returns>The progress near point2 d between.</returns>
    /// <param name="point">Point.</param>
    /// <param name="startLimit">Start limit.</param>
    /// <param name="endLimit">End limit.</param>
    public Progress getProgressNearPoint2DBetween(Point2D point, Progress startLimit, Progress endLimit){
        // Samples the spline lazily on first use. Every later lookup reuses these 2000 poses.
        if (!this.discretised){
            this.discretise(2000);
        }
        // Sentinel distance. If no pose falls within the limits, the result stays the default
        // Progress at 0.
        double nearest = 9999999;
        Progress p = new Progress();
        foreach (Pose2D pose2D in this.poses){
            double val = pose2D.position.distance(point);
            // The pose's s is shifted by startProgress so it compares against the limits in lap
            // progress.
            Progress poseProgress = new Progress(pose2D.s + this.startProgress.getValue());
            if (val < nearest && poseProgress.isBetween(startLimit, endLimit)){
                nearest = val;
                p = poseProgress;
            }
        }
        return p;
    }

    /// <summary>
    /// Scale the racing line by a given factor.
    /// </summary>
    /// <param name="scaleFactor">Scale factor.</param>
    public void scale(float scaleFactor){
        this.maxX *= scaleFactor;
        this.maxY *= scaleFactor;
        this.minX *= scaleFactor;
        this.minY *= scaleFactor;
        foreach (Knot knot in this.knots){
            knot.scale(scaleFactor);
        }
        // Segment lengths scale linearly with the geometry, so the cumulative bezierEnds must be
        // multiplied too. offset leaves them alone because a translation keeps lengths unchanged.
        if (this.discretised){
            for (int i = 0; i < this.bezierEnds.Count; i++){
                this.bezierEnds[i] = this.bezierEnds[i] * scaleFactor;
            }
            foreach (Pose2D pose2D in this.poses){
                pose2D.scale(scaleFactor);
            }
        }
    }

    /// <summary>
    /// Offset the racing line by given x and y offset values.
    /// </summary>
    /// <param name="offX">Off x.</param>
    /// <param name="offY">Off y.</param>
    public void offset(double offX, double offY){
        this.maxX += offX;
        this.maxY += offY;
        this.minX += offX;
        this.minY += offY;
        foreach (Knot knot in this.knots){
            knot.offset(offX, offY);
        }
        if (this.discretised){
            foreach (Pose2D pose2D in this.poses){
                pose2D.offset(offX, offY);
            }
        }
    }

    /// <summary>
    /// Saves all it's data to a message structure.
    /// </summary>
    /// <returns>The data.</returns>
    public Network.MessageStruct saveData(){
        // Field order and types here must match loadData exactly. The three counts are written
        // before any payload so the reader knows how many items to read.
        Network.MessageStruct message = new Network.MessageStruct();

        byte closedFlag = 0;
        if (this.closed){
            closedFlag = 1;
        }
        message.writeByte(closedFlag);
        message.writeFloat((float)this.startProgress.getValue());
        message.writeFloat((float)this.endProgress.getValue());

        message.writeDouble(this.maxX);
        message.writeDouble(this.maxY);
        message.writeDouble(this.minX);
        message.writeDouble(this.minY);

        message.writeInt(this.knots.Count);
        message.writeInt(this.bezierEnds.Count);
        message.writeInt(this.poses.Count);

        foreach (Knot knot in this.knots){
            Network.MessageStruct messageKnot = knot.saveData();
            message.writeBytes(messageKnot);
        }
        foreach (float bezierEnd in bezierEnds){
            message.writeFloat(bezierEnd);
        }
        foreach (Pose2D pose2D in this.poses){
            Network.MessageStruct messagePoses = pose2D.saveData();
            message.writeBytes(messagePoses);
        }
        return message;
    }

    /// <summary>
    /// Loads all it's data from the given message structure.
    /// </summary>
    /// <param name="input">Input.</param>
    public void loadData(Network.MessageStruct input){
        byte closedFlag = input.getByte();
        this.closed = (closedFlag == 1);

        // Progress values travel as floats, so they lose precision against the original doubles.
        this.startProgress = new Progress(input.getFloat());
        this.endProgress = new Progress(input.getFloat());

        this.maxX = input.getDouble();
        this.maxY = input.getDouble();
        this.minX = input.getDouble();
        this.minY = input.getDouble();

        int knots = input.getInt();
        int bezierEnds = input.getInt();
        int poses = input.getInt();

        // Items are appended to the existing lists, so this expects a freshly constructed line.
        for (int i = 0; i < knots; i++)
        {
            Knot knot = new Knot();
            knot.loadData(input);
            this.addKnot(knot);
        }
        for (int i = 0; i < bezierEnds; i++)
        {
            this.bezierEnds.Add(input.getFloat());
        }
        for (int i = 0; i < poses; i++)
        {
            Pose2D pose = new Pose2D();
            pose.loadData(input);
            this.poses.Add(pose);
        }
        // Poses arrive already sampled, so marking the line discretised stops a lazy discretise
        // from rebuilding and replacing them.
        discretised = true;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>The to string.</returns>
    public string toString(){
        string value = "RacingLine["+
                        "startProgress:"+this.startProgress.getValue()+", "+
                        "endProgress:"+this.endProgress.getValue()+", "+"poses:";
        if (this.poses.Count > 0){
            value+= "[\n";
        }
        int i = 0;
        foreach (Pose2D pose in this.poses){
            value += "    "+i++ + ": "+pose+"\n";
        }
        if (this.poses.Count > 0){
            value += "]";
        }
        value += "]";
        return value;
    }

    /// <summary>
    /// Create the mesh associated with this racing line.
    /// </summary>
    /// <param name="parent">Parent.</param>
    public void CreateMesh(Transform parent){
        GameObject go = MonoBehaviour.Instantiate(Resources.Load("TRACK_MESH")) as GameObject;
        MeshFilter filter = go.GetComponent<MeshFilter>();
        Mesh mesh = new Mesh();
        filter.mesh = mesh;
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> winding = new List<int>();
        List<Vector2> uvs = new List<Vector2>();
        IEnumerator<Pose2D> poses = this.poses.GetEnumerator();
        bool firstPoseFound = poses.MoveNext();
        if (!firstPoseFound){
            return;
        }
        Pose2D origPose = poses.Current;
        int vertPoseIndices = 0;
        // Track y maps to negative world z on the ground plane (y = 0). CreateObjects and the knot
        // markers use the same mapping. Each pose gives a vertex either side of it, a unit apart
        // across its heading, as wide as the markers that CreateObjects places.
        Vector3 v = new Vector3((float)origPose.position.getX(), 0,
                                  -(float)origPose.position.getY() );
        Vector3 side = new Vector3(Mathf.Sin(origPose.angle), 0, Mathf.Cos(origPose.angle)) * 0.5f;
        vertices.Add(v + side);
        vertices.Add(v - side);
        normals.Add(Vector3.back);
        normals.Add(Vector3.back);
        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(1, 1));
        while (poses.MoveNext()){
            Pose2D pose = poses.Current;
            v = new Vector3((float)pose.position.getX(), 0,
                             -(float)pose.position.getY() );
            side = new Vector3(Mathf.Sin(pose.angle), 0, Mathf.Cos(pose.angle)) * 0.5f;
            vertices.Add(v + side);
            vertices.Add(v - side);
            // Each step after the first emits two triangles forming a quad between the previous
            // vertex pair and the current pair.
            winding.Add(vertPoseIndices + 3);
            winding.Add(vertPoseIndices + 1);
            winding.Add(vertPoseIndices + 0);
            winding.Add(vertPoseIndices + 0);
            winding.Add(vertPoseIndices + 2);
            winding.Add(vertPoseIndices + 3);

            normals.Add(Vector3.back);
            normals.Add(Vector3.back);
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(0, 1));
            vertPoseIndices+= 2;
        }
        // The closing quad joins the last vertex pair back to the first pair (indices 0 and 1).
        winding.Add(1);
        winding.Add(vertPoseIndices + 1);
        winding.Add(vertPoseIndices + 0);
        winding.Add(vertPoseIndices+0);
        winding.Add(0);
        winding.Add(1);
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.triangles = winding.ToArray();
        mesh.uv = uvs.ToArray();
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.parent = parent;
    }

    /// <summary>
    /// Create the objects associated with the racing line.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="editor">Editor.</param>
    /// <param name="line_id">Line identifier.</param>
    public void CreateObjects(Transform parent, Transform editor=null, int line_id=0){
        if (parent.childCount>0)
        {
            // Copies the children to a list first, because destroying objects while enumerating
            // the transform would change it mid-loop. DestroyImmediate removes them at once,
            // before the new objects are added.
            List<Transform> children = parent.Cast<Transform>().ToList();
            foreach (var child in children)
            {
                MonoBehaviour.DestroyImmediate(child.gameObject);
            }
            // Editor markers are only cleared when the parent already had children.
            if (editor != null)
            {
                children = editor.Cast<Transform>().ToList();
                foreach (var child in children)
                {
                    MonoBehaviour.DestroyImmediate(child.gameObject);
                }
            }

        }
        // One sphere is created per sampled pose, so a line with 2000 poses yields 2000 objects.
        foreach (Pose2D pose in this.poses){
            GameObject sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sphere.transform.parent = parent;
            sphere.transform.position = new Vector3((float)pose.position.getX(), 0,
                                                      -(float)pose.position.getY() );
            sphere.transform.localScale = new Vector3(1, 1, 1);
        }
        if (editor != null){
            foreach (Knot knot in knots){
                GameObject crosshair = MonoBehaviour.Instantiate(Resources.Load("KNOT")) as GameObject;
                EditorKnot editorKnot = crosshair.GetComponent<EditorKnot>();
                editorKnot.racing_line_id = line_id;

                crosshair.transform.parent = editor;
                editorKnot.knotPosition(new Vector3((float)knot.knot.getX(), 0,
                                                         -(float)knot.knot.getY() ));
                // The scale is set after parenting, so it applies in the editor's local space.
                crosshair.transform.localScale = new Vector3(10,10,10);
                editorKnot.invecPosition(new Vector3((float)knot.invec.getX(), 0,
                                                         -(float)knot.invec.getY() ));
                editorKnot.outvecPosition(new Vector3((float)knot.outvec.getX(), 0,
                                                         -(float)knot.outvec.getY() ));
            }
        }
    }
}
