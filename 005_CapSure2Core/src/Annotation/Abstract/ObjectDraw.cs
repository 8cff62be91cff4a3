/*
 * Keeps the ordered list of points that defines an annotation shape and tells subscribers, by
 * index, when a point is added or replaced. The events fire only for writes made through the
 * indexer or AddPoint; editing the Points list directly raises nothing. AngleDegrees,
 * AngleRadianas and Distance are computed on demand from the current points.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace CapSure2.Core.Annotation.Abstract
{
    public abstract class ObjectDraw : PathDT, IPolyShape
    {
        protected List<Point> points;
        public delegate void OnPointSet(int index);
        private event OnPointSet onPointSetEvent;
        private event OnPointSet onPointAddedEvent;

        public List<Point> Points
        {
            get { return points; }
        }

        public int Count { get { return points.Count; } }

        /// <summary>
        /// Reading requires 0 &lt;= i &lt; Count. Writing at i == Count appends through AddPoint,
        /// writing at i &gt; Count throws, and writing at an existing index replaces the point and
        /// raises only the point-set event.
        /// </summary>
        public Point this[int i]
        {
            get
            {
                if (points.Count > i)
                    return points[i];
                throw new Exception("Element does not exists.");
            }

            set
            {
                if (points.Count < i)
                    throw new Exception("Element does not exists.");
                else if (points.Count == i)
                {
                    AddPoint(value);
                    return;
                }

                points[i] = value;

                // fire all events.
                if (onPointSetEvent != null)
                {
                    // Here handlers run without a try/catch, so one that throws stops the rest.
                    Delegate[] clientList = onPointSetEvent.GetInvocationList();
                    foreach (var d in clientList)
                    {
                        d.DynamicInvoke(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the new index, Count - 1. The added handlers run first, then the set handlers,
        /// each with that index. An exception from any handler is swallowed, so the others still
        /// run.
        /// </summary>
        public int AddPoint(Point p)
        {
            points.Add(p);

            // fire all events.
            if (onPointAddedEvent != null)
            {
                Delegate[] clientList = onPointAddedEvent.GetInvocationList();
                foreach (var d in clientList)
                {
                    try
                    {
                        d.DynamicInvoke(points.Count - 1);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }


            // fire all events.
            if (onPointSetEvent != null)
            {
                Delegate[] clientList = onPointSetEvent.GetInvocationList();
                foreach (var d in clientList)
                {
                    try
                    {
                        d.DynamicInvoke(points.Count - 1);
                    }
                    catch (Exception e)
                    {

                    }
                }
            }

            return points.Count - 1;
        }

        public virtual event OnPointSet OnPointSetEvent
        {
            add { onPointSetEvent += value; }
            remove { onPointSetEvent -= value; }
        }

        public virtual event OnPointSet OnPointAddedEvent
        {
            add { onPointAddedEvent += value; }
            remove { onPointAddedEvent -= value; }
        }

        /// <summary>
        /// The angle between the last points in degrees.
        /// </summary>
        public double AngleDegrees
        {
            get
            {
                return AngleRadianas * 180 / 3.141592653589793;
            }
        }

        /// <summary>
        /// The angle between the last points in radians.
        /// </summary>
        public double AngleRadianas
        {
            get
            {
                if (Count > 1)
                {
                    Point p1 = points[Count - 1];
                    Point p0 = points[Count - 2];

                    // Atan2 gives -π..π for the step from the second-last point to the last one.
                    // For example, (0,0) to (1,1) gives π/4, which AngleDegrees turns into 45.
                    // WPF's Y axis points down, so a positive angle turns clockwise on screen.
                    return Math.Atan2(p1.Y - p0.Y, points[Count - 1].X - points[Count - 2].X);
                }
                else
                {
                    return 0;
                }
            }
        }

        public double Distance
        {
            get
            {
                double dist = 0.0; ;
                // Sums the straight segments between consecutive points. For example,
                // (0,0),(3,4),(3,10) gives 5 + 6 = 11, and zero or one point gives 0.
                for (int i = 1; i < points.Count; i++)
                {
                    dist += Math.Sqrt(Math.Pow(points[i].X - points[i - 1].X, 2) + Math.Pow(points[i].Y - points[i - 1].Y, 2));
                }

                return dist;
            }
        }

        public ObjectDraw()
        {
            points = new List<Point>();
            this.MouseDown += new MouseButtonEventHandler(ObjectDraw_MouseDown);
        }

        private void ObjectDraw_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessageBox.Show("mouse down");
        }

        // A contructor that is used to copy the parent to this object.
        // this object inherit all the references to the objects on the parent, as long 
        // as we wont destroy the parent.
        public ObjectDraw(ObjectDraw obj)
            : base(obj)
        {
            // The copy shares obj's point list, so edits made through either object are seen by
            // both. The delegate fields take obj's current subscribers, but later subscriptions on
            // one object do not reach the other. No MouseDown handler is attached here.
            this.points = obj.points;
            this.onPointAddedEvent = obj.onPointAddedEvent;
            this.onPointSetEvent = obj.onPointSetEvent;
        }
    }
}
