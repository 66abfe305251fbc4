using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;


public class Spline{
    public string name;
    public bool discretised = false;
    public bool closed = true;
    public List<Knot> knots = new List<Knot>();
    public List<float> bezierEnds = new List<float>();
    public List<Pose2D> poses = new List<Pose2D>();

    /// <summary>
    /// Constructor for Spline object.
    /// </summary>
    public Spline(){}

    /// <summary>
    /// Sets the name of the spline.
    /// </summary>
    /// <param name="name">Name of spline.</param>
    public void setName(string name){
        this.name = name;
    }

    /// <summary>
    /// Adds a knot to the list of points that
    /// make up this spline.
    /// </summary>
    /// <param name="newKnot">New knot.</param>
    public void addKnot(Knot newKnot){
        this.knots.Add(newKnot);
    }

    /// <summary>
    /// Adds the knot as specifically formed from 3 given points.
    /// The in-vector, knot, and out-vector.
    /// </summary>
    /// <param name="invec">The in-vector</param>
    /// <param name="knot">The knot.</param>
    /// <param name="outvec">The out-vector.</param>
    public void addKnot(Point2D invec, Point2D knot, Point2D outvec){
        this.knots.Add(new Knot(invec, knot, outvec));
    }

    /// <summary>
    /// Sets the closed flag for the spline.
    /// This flag sets if the spline should connect the end point and
    /// the starting poit together when it is rendered.
    /// </summary>
    /// <param name="closed">If set to <c>true</c> closed.</param>
    public void setClosed(bool closed){
        this.closed = closed;
    }

    /// <summary>
    /// Gets the length of the spline object.
    /// </summary>
    /// <returns>The length of the spline.</returns>
    public float getLength(){
        return this.bezierEnds.Last();
    }

    /// <summary>
    /// Gets the bezier curve at the specified index.
    /// </summary>
    /// <returns>The bezier curve.</returns>
    /// <param name="index">Index.</param>
    public Bezier getBezier(int index){
        // An out-of-range index yields a default Bezier instead of throwing.
        if (index < 0 || index >= this.knots.Count){
            return new Bezier();
        }

        Knot m = this.knots[index];
        // The last knot pairs with knot 0, which forms the closing curve of a loop.
        Knot n = this.knots[0];

        if (index + 1 < this.knots.Count){
            n = this.knots[index + 1];
        }

        Bezier bezier = new Bezier(m, n);
        
        return bezier;
    }

    /// <summary>
    /// Gets the index of the bezier curve at the given s value.
    /// 
    /// An s value is the progress value of the spline,
    /// where 0 is the starting point of the spline and 1 is
    /// the ending point. An s value of 0.5 is half way through the spline.
    /// </summary>
    /// <returns>The bezier index at the given s.</returns>
    /// <param name="s">S.</param>
    public int getBezierIndexAtS(double s){
        // bezierEnds holds cumulative lengths. The result is the first curve whose normalised end
        // exceeds s. With ends 10, 30 and 40, s = 0.5 gives index 1 (0.25, then 0.75). If no curve
        // qualifies, the result equals the count.
        double sn = s%1.0;
        if (sn < 0){
            sn += 1.0;
        }
        int counter = 0;

        IEnumerator<float> enumerator = this.bezierEnds.GetEnumerator();
        float totalLength = this.getLength();
        while (enumerator.MoveNext()){
            float bezierEnd = enumerator.Current;
            float val = bezierEnd/totalLength;
            if (val > sn){
                break;
            }
            counter++;
        }
        return counter;
    }

    /// <summary>
    /// Gets the s value of a knot at a given knot index position.
    /// 
    /// An s value is the progress value of the spline,
    /// where 0 is the starting point of the spline and 1 is
    /// the ending point. An s value of 0.5 is half way through the spline.
    /// 
    /// A knot is one of the guiding points that form the spline.
    /// </summary>
    /// <returns>The s of knot.</returns>
    /// <param name="knotIndex">Knot index.</param>
    public float getSOfKnot(int knotIndex){
        // Returns the s where knot knotIndex starts, wrapping the index. With ends 10, 30 and 40,
        // knot 1 gives 10 / 40 = 0.25, and knot 0 gives 0.
        int counter = knotIndex%this.bezierEnds.Count;
        if (counter < 0){
            counter += this.bezierEnds.Count;
        }
        float totalLength = this.getLength();
        float bezierEnd = 0;
        if (counter >0){
            bezierEnd = this.bezierEnds[counter-1];
        }

        float returnS = bezierEnd / totalLength;
        return returnS;
    }

    /// <summary>
    /// Get the s value nearby a given point.
    /// 
    /// An s value is the progress value of the spline,
    /// where 0 is the starting point of the spline and 1 is
    /// the ending point. An s value of 0.5 is half way through the spline.
    /// </summary>
    /// <returns>The near point2 d.</returns>
    /// <param name="point">Point.</param>
    public float getSNearPoint2D(Point2D point){
        if (!this.discretised){
            this.discretise(2000);
        }
        int i = 0;
        int closestIdx = 0;
        double nearest = 9999999;
        foreach (Pose2D pose2D in this.poses){
            double val = pose2D.position.distance(point);
            if (val < nearest){
                nearest = val;
                closestIdx = i;
            }
            ++i;
        }

        return poses[closestIdx].s;
    }

    /// <summary>
    /// Gets the interpolated s value near a given point.
    /// </summary>
    /// <returns>The interpolated s near point2 d.</returns>
    /// <param name="point">Point.</param>
    public double getInterpolatedSNearPoint2D(Point2D point){
        if (!this.discretised){
            this.discretise(2000);
        }
        int i = 0;
        int closestIdx = 0;
        double nearest = 9999999;
        foreach (Pose2D pose2D in this.poses){
            double val = pose2D.position.distance(point);
            if (val < nearest){
                nearest = val;
                closestIdx = i;
            }
            ++i;
        }
        // Neighbour indices wrap around, so the first and last poses count as adjacent.
        int beforeClosest = closestIdx-1;
        if (beforeClosest<0){
            beforeClosest = this.poses.Count-1;
        }
        int afterClosest = closestIdx+1;
        if (afterClosest>=this.poses.Count){
            afterClosest = 0;
        }
        Pose2D poseB = poses[beforeClosest];
        Pose2D poseA = poses[afterClosest];
        Pose2D poseClosest = poses[closestIdx];
        Pose2D pairedPose = poseB;
        if (poseA.position.distance(point) < poseB.position.distance(point)){
            pairedPose = poseA;
        }

        // Two coincident poses would make a zero-length segment and a zero divisor, so the closest
        // s is returned directly.
        if (poseClosest.position.distance(pairedPose.position) == 0){
            return poseClosest.s;
        }
        Segment2D seg = new Segment2D(poseClosest.position, 
                                      pairedPose.position);
        Point2D closestPoint = seg.getClosestPoint(point);
        double close = poseClosest.position.distance(closestPoint)/
                            poseClosest.position.distance(pairedPose.position);
        double closestS = poseClosest.s;
        double pairedS = pairedPose.s;
        // A gap above 0.5 means the pair straddles the seam, and the smaller s is lifted by 1. For
        // 0.99 and 0.01 the blend uses 1.01, then wraps back into [0, 1).
        if (Mathf.Abs((float)(closestS-pairedS)) > 0.5){
            if (closestS < pairedS){
                closestS ++;
            } else {
                pairedS++;
            }
        }
        double retS = close * pairedS + (1.0-close) * closestS;
        double returnS = retS%1.0;
        if (returnS < 0){
            returnS += 1.0;
        }
        return returnS;
    }

    /// <summary>
    /// Gets the pose at s.
    /// </summary>
    /// <returns>The pose at s.</returns>
    /// <param name="s">S.</param>
    public Pose2D getPoseAtS(double s){
        double sn = s%1.0;
        if (sn < 0){
            sn += 1.0;
        }
        int index = (int)Mathf.Floor((float)sn * this.poses.Count);
        if (index >= this.poses.Count){
            index = this.poses.Count-1;
        }
        return this.poses[index];
    }

    /// <summary>
    /// Gets the interpolated pose at s.
    /// </summary>
    /// <returns>The interpolated pose at s.</returns>
    /// <param name="s">S.</param>
    public Pose2D getInterpolatedPoseAtS(double s){
        double sn = s%1.0;
        if (sn < 0){
            sn += 1.0;
        }
        float idx = (float)(sn * this.poses.Count);
        int index1 = (int)Mathf.Floor(idx);
        if (index1 > this.poses.Count-1){
            index1 = this.poses.Count-1;
        }
        int index2 = (int)Mathf.Ceil(idx);
        if (this.closed){
            // On a closed spline the upper neighbour wraps to pose 0. On an open spline it clamps
            // to the last pose.
            if (index2 > this.poses.Count-1){
                index2 = 0;
            }
        } else {
            if (index2 > this.poses.Count-1){
                index2 = this.poses.Count-1;
            }
        }
        // ramp is the fraction between the two neighbouring poses. For an idx of 12.3 it blends
        // poses 12 and 13 at 0.3.
        float ramp = idx-index1;
        return this.poses[index1].getTPose(this.poses[index2], ramp);
    }

    /// <summary>
    /// Gets the radius away from center at pose.
    /// </summary>
    /// <returns>The radius at pose.</returns>
    /// <param name="poseId">Pose identifier.</param>
    public float getRadiusAtPose(int poseId){
        int index = poseId%(this.poses.Count);
        if (index < 0){
            index += this.poses.Count;
        }
        // Open splines have no neighbour past either end, so the end poses report a large sentinel
        // radius of 9999.
        if (!this.closed){
            if (index < 1 || poseId > this.poses.Count-2){
                return 9999f;
            }
        }
        Pose2D before;
        if (index > 0){
            before = this.poses[index-1];
        }else {
            before = this.poses[this.poses.Count-1];
        }

        Pose2D now = this.poses[index];
        Pose2D after;
        if (index < this.poses.Count-1){
            after = this.poses[index+1];
        } else {
            after = this.poses[0];
        }
        double angle1 = Mathf.Atan2((float)(now.position.getX()-before.position.getX()),
                                              (float)(now.position.getY()-before.position.getY()));
        double angle2 = Mathf.Atan2((float)(after.position.getX()-now.position.getX()),
                                              (float)(after.position.getY()-now.position.getY()));
        double angleDiff = Mathf.Abs((float)angle1-(float)angle2);
        double scale1 = Mathf.Sqrt(
                            Mathf.Pow(
                                Mathf.Abs(
                                    (float)(now.position.getX()-before.position.getX())
                                ),2)+
                            Mathf.Pow(
                                Mathf.Abs(
                                    (float)(now.position.getY()-before.position.getY())
                                ),2));
        double scale2 = Mathf.Sqrt(
                            Mathf.Pow(
                                Mathf.Abs(
                                    (float)(after.position.getX()-now.position.getX())
                                ),2)+
                            Mathf.Pow(
                                Mathf.Abs(
                                    (float)(after.position.getY()-now.position.getY())
                                ),2));
        double scale = Mathf.Min((float)scale1, (float)scale2);
        // The radius comes from the heading change across the pose. A straight run gives a zero
        // angle, whose sine is 0, so the radius becomes infinite.
        double radius = scale/Mathf.Sin((float)angleDiff/2);
        return (float)radius;
    }

    /// <summary>
    /// Discretise the Spline object into the number of segments given.
    /// </summary>
    /// <param name="segments">Segments.</param>
    public void discretise(int segments){
        // The lists are reset first, so a spline with fewer than two knots ends up with no poses
        // and no lengths.
        this.bezierEnds = new List<float>();
        this.poses = new List<Pose2D>();
        float bezierEnd = 0;
        if (this.knots.Count < 2){
            return;
        }
        Knot firstKnot = this.knots.First();
        IEnumerator<Knot> enumerator = this.knots.GetEnumerator();
        enumerator.MoveNext();
        Knot prevKnot = firstKnot;
        while (enumerator.MoveNext()){
            // source -> target
            Knot knot = enumerator.Current;
            Bezier bezier = new Bezier(prevKnot, knot);
            float length = bezier.getLength(100);
            float bezierAddedEnd = bezierEnd + length;
            this.bezierEnds.Add(bezierAddedEnd);
            bezierEnd = bezierAddedEnd;
            prevKnot = knot;
        }
        // Only a closed spline adds the closing curve's length, so getLength covers the full loop.
        if (this.closed){
            Bezier bezier = new Bezier(prevKnot, firstKnot);
            this.bezierEnds.Add(bezierEnd + bezier.getLength(100));
        }

        float totalLength = this.getLength();
        for (int i = 0; i < segments; ++i){
            float s = (float)i/segments;
            int bezierIndex = this.getBezierIndexAtS(s);
            Bezier bezier = this.getBezier(bezierIndex);

            // Each curve's sampling density is proportional to its share of the total length, at
            // four times the requested count.
            int bezierSegments = (int)(4*segments * (bezier.getLength(100)/totalLength));

            float startB = 0;
            if (bezierIndex > 0){
                startB = this.bezierEnds[bezierIndex-1] / totalLength;
            }
            float endB = this.bezierEnds[bezierIndex] / totalLength;

            // Maps the global s into the curve's own 0..1 range. With a curve spanning 0.25 to
            // 0.75, s = 0.5 maps to 0.5.
            float innerS = (s - startB) / (endB - startB);
            Pose2D pose = bezier.getPoseByS(innerS, bezierSegments);
            pose.s = s;
            this.poses.Add(pose);
        }
        int counter = 0;
        // Radii are computed only after every pose exists, because each radius reads its
        // neighbours.
        foreach (Pose2D loopPose in this.poses){
            loopPose.focalLength = this.getRadiusAtPose(counter);
            counter ++;
        }
        this.discretised = true;
    }

    /// <summary>
    /// Prints the poses in the spline.
    /// </summary>
    public void printPoses(){
    }
}
