/*
 * Scaling bar that also holds a number display for its percentage.
 */
using EduUtils.Visual;

namespace Scripts.Asalt.Interface
{
    public class StatsBar : ScalingBar
    {
        public ObjectSequenceNumberDisplay PercentageNumber;
    }
}
