// Stand-in for the game's own assembly (Assembly-CSharp), which can't be had here. It holds only
// the types and members that ggcore reaches by reflection, with the game's starting values; no
// fight logic. A host fills GG.Global as the game does when a fight starts.
namespace GG
{
    public static class Global
    {
        // typed object: ggcore reaches what they hold by reflection alone.
        public static object gameInfo { get; set; }
        public static object player { get; set; }
        public static object gauge2 { get; set; }
        public static object referee { get; set; }
        public static object key { get; set; }
    }

    public class GAME_INFO
    {
        public int GameMode;   // 1 arcade, 2 training
        public CHARA_DATA[] Chara;
    }

    public class CHARA_DATA
    {
        public bool IsCpu;
    }

    public class GameGauge2
    {
        public int fgTime = 99;

        /// <summary>moves that side's life by delta</summary>
        public void ChangeGaugeWidth2(int side, int delta) { ((PlayerManager)Global.player).state[side].Hp += delta; }
    }

    public class Referee
    {
        public int GetStageWinPoint() { return 2; }
    }

    public class KeyManager
    {
        public KeyHandler[] gKey { get; set; } = { new KeyHandler(), new KeyHandler() };
    }

    public class KeyHandler
    {
        public bool isForceIchigekiSuccess;
    }
}

public class PlayerManager
{
    public PlayerState[] state = { new PlayerState(), new PlayerState() };
}

public class PlayerState
{
    public int Hp = 188, Chaos, PiyoCnt, IsPiyo, ManOrCPU, Wins, WalkFrontSpeed = 1000, WalkRearSpeed = 800;
    public uint DeffencePoint = 100, AttackPoint = 100, PiyoEnduro = 50;
}

public class Achievement
{
    // set while the store client runs
    public static object steam_mngr = new object();
}
