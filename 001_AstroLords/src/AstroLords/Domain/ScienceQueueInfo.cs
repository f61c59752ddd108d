/*
 * Represents one entry in the research queue: a reference to the ScienceInfo being queued plus the
 * level this entry will bring it to. Type, key and maxLevel come from the referenced science and
 * its config. ScienceStorageInfo renumbers these levels whenever the queue changes.
 */
using System;
using Astrolords.Datatypes;
using GM.BindableAttributes;
using Assets.Scripts.AstroLords.Config;

namespace AstroLords.Domain
{
    [Serializable]
    public sealed class ScienceQueueInfo:BaseScienceInfo
    {
        /// <summary>
        /// The same object as in the storage map, so its live level and state are seen here.
        /// </summary>
        public readonly ScienceInfo science;
        
        public ScienceQueueInfo(ScienceInfo science, int level)
        {
            this.science = science;
            this.level = level;
            name = science.name;

        }
        
        /// <summary>
        /// Queues the science at its current level; ScienceStorageInfo.setScienceQueue then assigns
        /// the real target level.
        /// </summary>
        public ScienceQueueInfo(ScienceInfo science)
        {
            this.science = science;
            this.level = science.level;
            name = science.name;

        }

        public TreeScienceType type
        {
            get { return science.config.type; }
        }
        public string key
        {
            get { return science.key; }
        }

        public string getName
        {
            get { return science.config.name; }
        }

        public override int maxLevel
        {
            get { return  science.config.levels.Count; }
        }
    }
}
