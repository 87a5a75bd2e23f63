/*
 * Named states and kinds for the game: avatar actions, game phases, tile map contents, tile
 * states, items, move directions, map units and damage kinds. No member has an explicit value, so
 * each is numbered from zero in declaration order and the first is the default of an unset field.
 * Reordering members changes their numbers.
 */
namespace Zensator.DinoCoding
{
    public enum eAvatarState
    {
        Idle,
        Move,
        Jump,
        Attack,
        Destroy,
        Rescue,
        Die,
    }

    public enum eGameState
    {
        Prepare,
        Playing,
        Pause,
        PopUp,
        Result,
    }

    public enum eTileMapType
    {
        None,
        Block,
        Road,
        Start,
        End,
        Fire,
        Monster_Rex,
        Monster_Scal,
        Monster_Scal_Front,
        Monster_Cant_Start,
        Monster_Cant_End,
        Egg_Rescue,
        Egg_Destroy,
    }

    public enum eTileState
    {
        Empty,
        Path,
    }

    public enum eItemType
    {
        Meat,
        Egg_Rescue,
        Egg_Destroy,
    }

    public enum eMoveDirection
    {
        None,
        Left,
        Right,
        Up,
        Down,
    }

    public enum eMapUnitType
    {
        Unknown,
        MainAvatar,
        Monster,
        Item,
        MapObject,
    }

    public enum eDamageType
    {
        Direct,
        Channel,
        DoT,
        Splash,
    }
}
