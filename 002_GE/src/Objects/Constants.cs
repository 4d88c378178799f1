/*
 * Tuning constants for the exponential damage formula in calculateDamage.
 */
namespace GE.Objects
{
    static class Constants
    {
        // Battle system
        public const float attackPerLevel = 1.05f;
        public const double minDamagePerLevel = 0.04;
    }
}
