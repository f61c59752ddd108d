/*
 * Root of the events screen; passes the model it is initialized with on to the nested table
 * builder as well.
 */
using UnityEngine;

namespace AstroLords.UI.Events
{
    public sealed class EventsMainObserverBuilder : BaseObserverBuilder<EventsModel>
    {
        [SerializeField] private EventsTableObserverBuilder _tabBuilder;
        
        public override void InitWithModel(EventsModel model)
        {
            base.InitWithModel(model);
            _tabBuilder.InitWithModel(model);
        }

    }
}
