/*
 * Sends the whole research queue, turning each science name, in order, into an item holding its
 * name, category and level under queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Astrolords.Datatypes;
using AstroLords.Domain;
using AstroLords.Services;

namespace AstroLords.Commands.Science
{
	public sealed class UpdateScienceQueueCommand : TimeoutCommand
	{
		public List<String> queue;
		
		public UpdateScienceQueueCommand(List<String> queue) : base(1996)	// 1996 - UpdateScienceQueue
		{
			this.queue = queue;
		}
		
		protected override void DoPrepareRequest(CommandData data)
		{
			List<CommandData> serverQueue = new List<CommandData>();
			for (int scienceIndex = 0; scienceIndex < queue.Count; scienceIndex++) {
				String scienceName = queue[scienceIndex];
				ScienceInfo science = ScienceService.GetScience(scienceName);
				
				CommandData scienceItem = new CommandData();
				scienceItem.SetString("name", scienceName);
				scienceItem.SetInt("category", (int)science.config.type);
                // An item's level is the science's level plus one, one more if it is the science
                // being studied now, and one more for each earlier copy in the queue. For a
                // studied science A at level 3, the queue A, B, A sends A first at 5 and then at
                // 6.
                int level = science.level + 1;
                if (ScienceService.StudiedScience == scienceName)
                {
                    level++;
                }
			    for (int previousScienceIndex = 0; previousScienceIndex < scienceIndex; previousScienceIndex++)
			    {
			        if (queue[previousScienceIndex] == scienceName)
                    {
                        level++;
                    }
			    }
                scienceItem.SetInt("level", level);

				serverQueue.Add(scienceItem);
			}
			
			data.SetArray("queue", new ArrayList(serverQueue));
		}
	}
}
