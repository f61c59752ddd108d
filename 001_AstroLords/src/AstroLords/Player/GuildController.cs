namespace AstroLords.Player
{
    /// <summary>
    /// Computes the current player's guild rank from commander levels and studied sciences; every
    /// handler below recomputes it from scratch.
    /// </summary>
    public class GuildController
    {
        #region Handlers

        /// <summary>
        /// Обработка логина игрока
        /// </summary>
        public static void OnLogin()
        {
            UpdateGuild();
        }

        /// <summary>
        /// Обработка изучения технологии
        /// </summary>
        public static void OnScienceLearned()
        {
            UpdateGuild();
        }

        /// <summary>
        /// Обработка изменения развитости командиров
        /// </summary>
        public static void OnChangeCapSumLevels()
        {
            UpdateGuild();
        }

        #endregion

        #region Logic

        /// <summary>
        /// Обновить гильдию
        /// </summary>
        private static void UpdateGuild()
        {
            // Guild 0 needs no check, so a player who fails guild 1 ends at rank 0.
            int maxGuild = 0;

            //Проходим по гильдиям, начиная с первой (пропускаем нулевой)
            for (int i = 1; i < UserConfig.Instance.Guilds.Count; i++)
            {
                //Проверяем, проходит ли текущий игрок проверку в текущей гильдии
                bool guildSatisfied = GetRequirementsSatisfied(i);

                // Ranks are cumulative: the first guild that fails stops the scan, so later guilds
                // are never checked even if they would pass. With guilds 1 and 2 passing and 3
                // failing, the result is 2.
                if (!guildSatisfied)
                {
                    break;
                }

                //Если проходит - назначаем текущую гильдию игроку
                maxGuild++;
            }

            // ChangeGuild returns early when the rank is unchanged, so calling this often sends no
            // extra notifications.
            PlayerModel.CurrPlayer.ChangeGuild(maxGuild);
        }

        /// <summary>
        /// Проверить, проходит ли текущий игрок условия гильдии
        /// </summary>
        /// <param name="guildInd">Индекс гильдии</param>
        /// <returns>true - проходит</returns>
        private static bool GetRequirementsSatisfied(int guildInd)
        {
            // The commander level sum and the science list are alternatives: meeting either one is
            // enough.
            var def = UserConfig.Instance.Guilds[guildInd];

            //Проверяем сумму уровней развития командиров
            int levelSum = 0;
            // With no commanders the sum is 0, so only a SumCapLevels of 0 or less passes on
            // levels alone.
            for (int i = 0; i < PlayerModel.CurrPlayer.GeneralsCount; i++)
            {
                levelSum += PlayerModel.CurrPlayer.GetGeneralByInd(i).level;
            }
            //Если условие проходит - результат истина
            if (levelSum >= def.SumCapLevels)
            {
                // A level sum at or above the threshold passes without looking at sciences.
                return true;
            }

            //Проверяем технологии
            foreach (var item in def.Sciences)
            {
                if (!Services.ScienceService.IsScienceStudied(item.name, item.level))
                {
                    // Every listed science must be studied to at least its level; one missing
                    // science fails the guild.
                    return false;
                }
            }

            // An empty science list passes here, so such a guild accepts any player who reached
            // this point.
            return true;
        }


        #endregion
    }
}
