/*
 * Three achievement tiers numbered in order, from Bronze at zero up to Gold at two.
 */
namespace IxsaTia {
    public enum AchievementLevel {
        Bronze = 0,
        Silver = 1,
        Gold = 2,
    } //AchievementLevel
}
