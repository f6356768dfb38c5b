/*
 * Shows queued notifications that carry a ShowEventId as modal dialogs, one at a time, whenever
 * the observed collection changes. It records each shown event id so that notification is not
 * shown again. The constructor subscribes a callback and runs it once immediately, which handles
 * notifications that were queued before the watcher existed.
 */
using Eto.Forms;

using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Runtime.Notifications;

namespace Commands.UI
{
    public class ModalQueueWatcher
    {
        /// <summary>
        /// Set while the callback's loop runs, so collection changes raised during a modal return
        /// at once instead of starting a nested loop.
        /// </summary>
        bool isBusy;
        HashSet<Guid> _showEventIds = new HashSet<Guid>();

        List<Rhino.Runtime.Notifications.Notification> GetModalNotifications(IEnumerable<Rhino.Runtime.Notifications.Notification> collection)
        {
            // Keeps collection order, so the first result is the next notification to show.
            return collection.Where(x => x.ShowEventId != null && !_showEventIds.Contains(x.ShowEventId.Value)).ToList();
        }

        public ModalQueueWatcher(TrulyObservableOrderedSet<Rhino.Runtime.Notifications.Notification> collection )
        {
            var callback = default(System.Collections.Specialized.NotifyCollectionChangedEventHandler);
            callback = (sender, e) =>
            {

                if (isBusy)
                    return;

                isBusy = true;
                List<Rhino.Runtime.Notifications.Notification> modalCollection;

                // Re-queried after every modal, so items added while one was open are picked up
                // before the loop ends.
                while ((modalCollection = GetModalNotifications(collection)).Count > 0)
                {
                    Rhino.UI.Dialogs.KillSplash();
                    var notificationModal = new NotificationModal(modalCollection.First(), centerOnScreen: true);

                    var modalClosedDueToReshuffle = false;
                    var eventId = notificationModal.Notification.ShowEventId.Value;
                    System.Collections.Specialized.NotifyCollectionChangedEventHandler onCollectionChange = (eventSender, eventArgs) =>
                    {
                        // Careful not to double modify collection here if calling close on the modal
                        var latestCollection = GetModalNotifications(collection);
                        if (!Object.Equals(latestCollection.FirstOrDefault(), notificationModal.Notification))
                        {
                            // If the shown notification is still pending but no longer first, it
                            // was displaced and will be shown again later. If it is gone from the
                            // list, the flag stays false.
                            modalClosedDueToReshuffle = latestCollection.Contains(notificationModal.Notification);
                            notificationModal.SilentClose();
                        }
                    };
                    collection.CollectionChanged += onCollectionChange;
                    notificationModal.ShowModal(Application.Instance.Platform.IsMac ? null : Rhino.UI.RhinoEtoApp.MainWindow);
                    collection.CollectionChanged -= onCollectionChange;

                    // Only ids whose modal closed for a reason other than a reshuffle are recorded
                    // as shown.
                    if (!modalClosedDueToReshuffle)
                    {
                        _showEventIds.Add(eventId);
                    }
                }

                isBusy = false;
            };

            collection.CollectionChanged += callback;

            callback(collection, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(
                System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

    }
}
