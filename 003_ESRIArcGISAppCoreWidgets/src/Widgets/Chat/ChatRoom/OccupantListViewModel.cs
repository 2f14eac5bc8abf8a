/*
 * Mirrors a room's Occupant collection as OccupantViewModels for the UI. The list is first filled
 * from the current occupants, then kept in step with the room's CollectionChanged events, which
 * add and remove wrappers and report joins and leaves to the room's messaging. A join is reported
 * only if it arrives more than 5000 ms after this object was built, so occupants already present
 * when the room is entered are not announced. Deactivate undoes the subscriptions and clears the
 * fields, after which the object is not used again.
 */
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using ESRI.ArcGIS.AppCore.Infrastructure.Framework;
using ESRI.ArcGIS.AppCore.Infrastructure.Common;

namespace ESRI.ArcGIS.AppCore.Widgets.Widgets.Chat.ChatRoom
{
      internal class OccupantListViewModel : ViewModel, IScreen
      {
            private MainViewModel _mainViewModel;

            private ObservableCollection<OccupantViewModel> _occupants;
            private ReadOnlyObservableCollection<OccupantViewModel> _occupantsRO;

            /// <summary>
            /// Tick count at construction; the start of the 5000 ms quiet window.
            /// </summary>
            private int _enteredRoomTickCount;

            public OccupantListViewModel(MainViewModel mainViewModel, RoomViewModel roomViewModel)
            {
                  _enteredRoomTickCount = Environment.TickCount;
                  _mainViewModel = mainViewModel;
                  RoomViewModel = roomViewModel;

                  _occupants = new ObservableCollection<OccupantViewModel>();
                  // Callers see the list changes through this wrapper but cannot modify the list.
                  _occupantsRO = new ReadOnlyObservableCollection<OccupantViewModel>(_occupants);

                  foreach (var item in roomViewModel.Room.Occupants)
                  {
                        _occupants.Add(new OccupantViewModel(_mainViewModel, this, item));
                  }

                  ((INotifyCollectionChanged)roomViewModel.Room.Occupants).CollectionChanged += Occupants_CollectionChanged;
            }

            public ReadOnlyObservableCollection<OccupantViewModel> Occupants
            {
                  get { return _occupantsRO; }
            }

            private void Occupants_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                  switch (e.Action)
                  {
                        case NotifyCollectionChangedAction.Add:
                              foreach (Occupant item in e.NewItems)
                              {
                                    _occupants.Add(new OccupantViewModel(_mainViewModel, this, item));
                                    // The unchecked int subtraction gives the right elapsed time
                                    // even if TickCount wraps. Example: built at 1000, a join at
                                    // 7000 gives 6000 and is announced, while a join at 4000 gives
                                    // 3000 and is not.
                                    if ((Environment.TickCount - _enteredRoomTickCount) > 5000)
                                    {
                                          RoomViewModel.Messaging.OccupantRoomPresenceChanged(item, true);
                                    }
                              }
                              break;
                        // Reset and Move actions are not handled.
                        case NotifyCollectionChangedAction.Remove:
                              foreach (Occupant item in e.OldItems)
                              {
                                    RemoveOccupant(item);
                              }
                              break;
                        case NotifyCollectionChangedAction.Replace:
                              // Replace adds the new wrappers at the end and announces no join for
                              // them; removing the old items announces each as a leave.
                              foreach (Occupant item in e.NewItems)
                              {
                                    _occupants.Add(new OccupantViewModel(_mainViewModel, this, item));
                              }
                              foreach (Occupant item in e.OldItems)
                              {
                                    RemoveOccupant(item);
                              }
                              break;
                  }
            }

            private RoomViewModel RoomViewModel { get; set; }

            /// <summary>
            /// Matches the occupant by reference, detaches its presence handler, removes its
            /// wrapper and reports the leave. The break is required because the list being
            /// enumerated has just been changed.
            /// </summary>
            private void RemoveOccupant(Occupant removeOccupant)
            {
                  foreach (var occupantViewModel in Occupants)
                  {
                        if (occupantViewModel.Occupant == removeOccupant)
                        {
                              occupantViewModel.Occupant.DetachFromEvents();
                              _occupants.Remove(occupantViewModel);
                              RoomViewModel.Messaging.OccupantRoomPresenceChanged(removeOccupant, false);
                              break;
                        }
                  }
            }

            /// <summary>
            /// Nothing to do on activation; the method exists to satisfy IScreen.
            /// </summary>
            public void Activate()
            {
            }

            public void Deactivate()
            {
                  // Detaches the handler of every occupant still in the room, not just those that
                  // have wrappers.
                  foreach (var item in RoomViewModel.Room.Occupants)
                  {
                        item.DetachFromEvents();
                  }

                  ((INotifyCollectionChanged)RoomViewModel.Room.Occupants).CollectionChanged -= Occupants_CollectionChanged;
                  _occupants = null;
                  _mainViewModel = null;
            }
      }
}
