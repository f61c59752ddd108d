/*
 * Fills one buff row with the buff's title, value, icon and limits text, plus the name and owner
 * of the source it came from. Each widget reference is optional and skipped when unassigned, so
 * one script can drive prefabs that show only some of these fields.
 */
using AstroLords.Domain;
using AstroLords.Domain.Account;
using UnityEngine;

namespace AstroLords.Buffs {
    public class BuffView : MonoBehaviour {
        [SerializeField] private UILabel _title;
        [SerializeField] private UILabel _source;
        [SerializeField] private UILabel _sourceOwner;
        [SerializeField] private UILabel _value;
        [SerializeField] private UILabel _limit;
        [SerializeField] private UISprite _ico;

        public void Show(BuffConfig buff, BuffableDescriptor buffSource) {
            if (_title != null) {
                _title.text = buff.LocalizedTitle;
            }
            if (_value != null) {
                _value.text = buff.GetBuffValue;
            }
            if (_ico != null) {
                _ico.spriteName = AtlasManager.GetBuffPredicatePictureName(buff.FullPredicate);
            }
            if (_source != null) {
                if (buffSource != null) {
                    _source.text = buffSource.localizedName;
                } else {
                    _source.text = string.Empty;
                }
            }
            if (_sourceOwner != null) {
                if (buffSource != null) {
                    _sourceOwner.text = buffSource.secondLocalizedName;
                } else {
                    _sourceOwner.text = string.Empty;
                }
            }
            if (_limit != null) {
                _limit.text = BuffConfig.GetLocalizedBuffLimitsForBuff(buff);
            }
        }

        /// <summary>
        /// Passing a null source clears both source labels instead of leaving text from an earlier
        /// buff on a reused row.
        /// </summary>
        public void Show(BuffConfig buff) {
            Show(buff, null);
        }
    }
}
