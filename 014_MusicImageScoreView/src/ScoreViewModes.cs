/*
 * Names the two ways a score can be displayed: image or staff.
 */
namespace Music.ImageScore.View
{
    public enum ScoreViewModes
    {
        ImageScore,
        StaffScore
    }

}
