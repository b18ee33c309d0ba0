using System;

namespace Solretor
{
    /// <summary>
    /// Game data of type T, with the one in use kept in current.
    /// </summary>
    [Serializable]
    public class GameDataBase<T>
    {
        public static T current;
    }

    [Serializable]
    public class CharacterData
    {
    }
}
