using System.Collections.Generic;
using AstroLords.Observers;
using Assets.Scripts.Common;

namespace AstroLords.Arena
{
    /// <summary>
    /// Auto-join choices are kept as two parallel lists; index i of both together forms one (type,
    /// vsAliens) pair, so they must always change together.
    /// </summary>
    public class AutoJoinBattlesModel : Observable
    {
	    #region Автоматическое вступление в матчи
	    private static List<BattleType> _battleTypesAvailable; //массив вызовов, на которые можно заходить автоматически
	    private static List<bool> _vsAliensAvailable; //массив вызовов, на которые можно зайти автоматически
	    #endregion

        public static Observable ModelObservable { get; private set; }

        /// <summary>
        /// Создать пустой список вызовов, доступных для автоматического вступления
        /// </summary>
        public static void Init()
        {
            ModelObservable = new Observable();
            _battleTypesAvailable = new List<BattleType>();
            _vsAliensAvailable = new List<bool>();
        }

        /// <summary>
        /// Возвращает, можно ли автоматически войти в данное сражение
        /// </summary>
        /// <param name="type">Тип сражения</param>
        public static bool BattleTypeIsAvailable(BattleType type, bool vsAliens)
        {
            return !(BattleTypeIndInAvailable(type, vsAliens) == -1);
        }

        /// <summary>
        /// Returns the first matching index, or -1 if the pair is absent.
        /// </summary>
        private static int BattleTypeIndInAvailable(BattleType type, bool vsAliens)
        {
            for (int i = 0; i < _battleTypesAvailable.Count; i++)
            {
                if (_battleTypesAvailable[i] == type && _vsAliensAvailable[i] == vsAliens) return i;
            }
            return -1;
        }

        /// <summary>
        /// Добавить данное сражение в список доступных для автовхода
        /// </summary>
        /// <param name="type">Тип сражения</param>
        public static void AddToAvailable(BattleType type, bool vsAliens)
        {
            // Adds without a duplicate check; the same pair can appear twice and then needs two
            // removals.
            _battleTypesAvailable.Add(type);
            _vsAliensAvailable.Add(vsAliens);
            ModelObservable.NotifyObservers();
        }

        /// <summary>
        /// Удалить данное сражение из списка доступных для автовхода
        /// </summary>
        /// <param name="type">Тип сражения</param>
        public static void RemoveFromAvailable(BattleType type, bool vsAliens)
        {
            // If the pair is absent, i is -1 and RemoveAt throws.
            int i = BattleTypeIndInAvailable(type, vsAliens);
            _battleTypesAvailable.RemoveAt(i);
            _vsAliensAvailable.RemoveAt(i);
            ModelObservable.NotifyObservers();
        }
    }
}
