/*
 * Fixes each option's index into the shared flag, value and press arrays, with gaps between the
 * player, foe and match groups; Count sizes those arrays and Core's was array.
 */
namespace Trainer
{
    // ============================================================
    // Option indices into the shared on/val/press arrays.
    // ============================================================
    public static class Opt
    {
        public const int God = 0, MaxChaos = 1, LowDamage = 2, DmgMult = 3, NoDizzy = 4, Refill = 5, WalkSpeed = 6;
        public const int Foe1Hp = 10, FoeKO = 11, FoeNoChaos = 12, FoeNoDef = 13, FoeDizzy = 14;
        public const int InfTime = 20, OneRound = 21, GameSpeed = 22, Ichigeki = 23;
        public const int Count = 64;
    }
}
