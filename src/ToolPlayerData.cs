/*
 * Plain data holder: the player's stat values grouped in a nested class. The instance is created
 * up front, so PlayerInfo is not null after construction.
 */
namespace ToolDatas
{
    // the editor tool's player values (Prefabs/Tool/ToolPlayerData.xml)
    public class ToolPlayerData
    {
        public class ToolPlayerInfo
        {
            public float fMaxHP;
            public float fAttRatio;
            public float fMoveSpeed;
            public float fDetectRng;
            public float fMPRatio;
            public float fAttack;
        }

        public ToolPlayerInfo PlayerInfo = new ToolPlayerInfo();
    }
}
