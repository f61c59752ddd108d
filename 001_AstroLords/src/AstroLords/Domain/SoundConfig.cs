using Astrolords.Datatypes;
using UnityEngine;

namespace AstroLords.Domain
{
    /// <summary>
    /// Creates sound config and fires SoundController
    /// </summary>
    public class SoundConfig : BaseDataConfigInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="commandData">Sound config as CommandData</param>
        public SoundConfig(CommandData commandData)
            : base(commandData)
        {
            // Instance always points to the most recently constructed config.
            Instance = this;
            // When SoundController does not exist yet, this data is not parsed, and nothing in
            // this class parses it later.
            if (SoundController.Instance != null)
            {
                SoundController.Instance.ParseSoundConfig(commandData);
            }
        }

        /// <summary>
        /// Gets singleton instance 
        /// </summary>
        public static SoundConfig Instance { get; private set; }
    }
}
