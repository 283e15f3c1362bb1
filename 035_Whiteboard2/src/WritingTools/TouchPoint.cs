/*
 * Records one touch contact: its id, its first and latest positions, the times it was created and
 * last moved, and an optional link to a main point it is measured against.
 */
using System;
using System.Windows;

namespace Whiteboard2.WritingTools;

public class TouchPoint
{
    public int Id { get; }
    public DateTime CreatedAt { get; }
    public DateTime LastUpdateAt { get; private set; }

    public bool IsMainPoint { get; set; }
    public TouchPoint? MainPoint { get; set; }

    public Point FirstPoint { get; }
    public Point LastPoint { get; private set; }

    public TouchPoint(int id, Point pt)
    {
        Id = id;
        CreatedAt = DateTime.Now;
        // A new contact starts as its own main point with no MainPoint link; callers change these
        // when grouping contacts.
        IsMainPoint = true;
        MainPoint = null;
        LastUpdateAt = CreatedAt;
        FirstPoint = pt;
        LastPoint = pt;
    }

    /// <summary>
    /// Returns 0 for a main point and -1 when no main point is linked. Otherwise it returns the
    /// truncated distance between the latest positions; for example, (10,0) against (13,4) gives 5.
    /// </summary>
    public int GetDistanceWithMainPoint()
    {
        if (IsMainPoint)
        {
            return 0;
        }

        if (MainPoint == null)
        {
            return -1;
        }

        return (int)(LastPoint - MainPoint.LastPoint).Length;
    }

    public void Update(Point pt)
    {
        LastPoint = pt;
        LastUpdateAt = DateTime.Now;
    }
}
