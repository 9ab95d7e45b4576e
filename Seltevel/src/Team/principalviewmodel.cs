/*
 * Keeps an observable list for a team view: principal items, then a searcher entry that acts as
 * the search box. The list mirrors an IPrincipalCollection and is rebuilt whenever that collection
 * is replaced or reports a change. The searcher is appended only while the collection is editing.
 * Changing the searcher's SearchText queries storage for valid persons and groups and hands the
 * hits to ApplySearchResult, which drops principals already listed and publishes the rest as
 * Matches. Picking a match or accepting the invite dialog inserts the principal before the
 * searcher and also adds it to the backing collection.
 */
namespace Seltevel.Team
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using Fusion;
    using Brimeto.Connect.Data;
    using Brimeto.Connect.Data.Models;
    using Common;

    public class PrincipalViewModel : ViewModel
    {
        /// <summary>
        /// Only the second constructor sets this field; CanInvite and ShowInviteUserDialog open
        /// Storage with its project path.
        /// </summary>
        private readonly Seltevel.Common.IApplicationState applicationState;

        /// <summary>
        /// Fills Items with sample entries and a searcher that has no ApplicationState and no
        /// callback, so searching from it reaches no storage.
        /// </summary>
        [Obsolete("Yo, for the designer, yo.")]
        public PrincipalViewModel()
        {
            this.principalSearcher = new PrincipalSearcher();
            this.Items = new ObservableCollection<object>()
            {
                new PrincipalItem(){ Editable = false, Principal = new Person{ FirstName="Bob", LastName="Bobson", Title="Dr", Email="dr_bob@clinic.example", Role="User"} },
                new PrincipalItem(){ Principal = new Person{ FirstName="Gloria", LastName="Stits", Title="Miss", Email="glorious@natural.example", Role="User", Status="PENDING"} },
                new PrincipalItem(){ Principal = new Group{ Name="A Group" } },
                this.principalSearcher
            };
        }

        /// <summary>
        /// The searcher's callback is ApplySearchResult, so each SearchText assignment refreshes
        /// Matches; until PrincipalCollection is set, Items holds only the searcher.
        /// </summary>
        public PrincipalViewModel(Seltevel.Common.IApplicationState applicationState)
        {
            this.applicationState = applicationState;
 
            this.Items = new ObservableCollection<object>();

            this.principalSearcher = new PrincipalSearcher()
            {
                ApplicationState = applicationState,
                SearchResultCallback = this.ApplySearchResult
            };

            this.Items.Add(this.principalSearcher);
        }

        private ObservableCollection<object> items;
        /// <summary>
        /// Holds PrincipalItem and PrincipalSearcher objects together; when the searcher is present
        /// it is last, and new principals are inserted before it.
        /// </summary>
        public ObservableCollection<object> Items
        {
            get => this.items;
            set => this.SetValue(ref this.items, value);
        }

        /// <summary>
        /// One searcher instance is kept and re-added after every rebuild, so its search text and
        /// callback survive list changes.
        /// </summary>
        private PrincipalSearcher principalSearcher;

        private IPrincipalCollection principalCollection;
        public IPrincipalCollection PrincipalCollection 
        {
            get => this.principalCollection;
            set
            {
                // Detaching only on a real replacement keeps the old collection's changes from
                // rebuilding this list.
                if (this.principalCollection != null && this.principalCollection != value)
                {
                    this.principalCollection.Principals.CollectionChanged -= this.Principals_CollectionChanged;
                }

                if (this.SetValue(ref this.principalCollection, value))
                {
                    this.Items.Clear();
                    // A null collection leaves Items empty, without even the searcher.
                    if (this.principalCollection == null)
                    {
                        return;
                    }

                    // Editable copies IsEditing at build time; a later change to IsEditing shows
                    // only after the next rebuild.
                    this.Items.AddRange(this.PrincipalCollection.Principals.Select(pp => new PrincipalItem() { Principal = pp, Editable = this.principalCollection.IsEditing }));
                    if (this.principalCollection.IsEditing)
                    {
                        this.Items.Add(this.principalSearcher);
                    }

                    this.principalCollection.Principals.CollectionChanged += this.Principals_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Opens storage on each read and looks up the current user's person; the result is true
        /// only for role "ADMIN" in any letter case, and false when no person is found.
        /// </summary>
        public bool CanInvite 
        { 
            get
            {
                using (Storage storage = new Storage(this.applicationState.CurrentProjectPath))
                {
                    return storage.Persons.Get(storage.CurrentUserIdentifier)?.Role.Equals("ADMIN", StringComparison.InvariantCultureIgnoreCase) ?? false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole list instead of applying the change described by e, so every item is
        /// a fresh PrincipalItem afterwards.
        /// </summary>
        private void Principals_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // We need to do this on the main thread due to the fact that these collection updates might come from another thread (e.g. reacting to file sys watcher)
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.Items.Clear();
                this.Items.AddRange(this.PrincipalCollection.Principals.Select(pp => new PrincipalItem() { Principal = pp, Editable = this.principalCollection.IsEditing }));
                if (this.principalCollection.IsEditing)
                {
                    this.Items.Add(this.principalSearcher);
                }
            }));
        }

        /// <summary>
        /// Holds a deferred query, so the filter against Items is re-run each time the view
        /// enumerates it.
        /// </summary>
        public IEnumerable<PrincipalItem> Matches { get; set; }

        private void ApplySearchResult(IEnumerable<PrincipalItem> result)
        {
            // A hit is dropped when any listed item has the same Principal.Id; for example, with a
            // person of Id X already shown, a search hit with Id X is left out.
            this.Matches = result.Where(rr => !this.Items.OfType<PrincipalItem>().Any(i => i.Principal.Id == rr.Principal.Id));
            this.RaisePropertyChanged(nameof(this.Matches));
        }

        [Fusion.CommandHandler]
        public void RemovePrincipal(object parameter)
        {
            // Matches by display name, so when two principals share a name only the first one
            // found is removed.
            PrincipalItem doomed = this.Items.OfType<PrincipalItem>().FirstOrDefault(pp => pp.Name == parameter.ToString());
            if (doomed != null)
            {
                this.Items.Remove(doomed);
            }

            // The backing collection entry is found by Id, not by reference, because list items
            // wrap their principals in new objects on each rebuild.
            if (doomed != null && this.PrincipalCollection?.Principals.FirstOrDefault(pp => pp.Id == doomed.Principal.Id) is Principal existed)
            {
                _ = this.PrincipalCollection.Principals.Remove(existed);
            }
        }

        [Fusion.CommandHandler]
        public void AddPrincipal(object parameter)
        {
            // Opens the invite dialog only when there are no matches and the search text contains
            // '@'; "ann@site" with no hits opens it, while "ann" does nothing.
            if ((!(this.Matches?.Any() ?? false)) && (!string.IsNullOrEmpty(this.principalSearcher.SearchText)) && this.principalSearcher.SearchText.Contains("@"))
            {
                this.ShowInviteUserDialog(null);
            }
        }

        [Fusion.CommandHandler(MeasurePerformance = false)]
        public void ShowInviteUserDialog(object parameter)
        {
            // The dialog receives the current search text; any result that is not a sequence of
            // identity strings, such as a cancel, changes nothing.
            if (this.Host.UI.ShowDialog("Team.UserInviteDialog", this.principalSearcher.SearchText) is IEnumerable<string> invitees)
            {
                using (Storage storage = new Storage(this.applicationState.CurrentProjectPath))
                {
                    foreach (var inviteeIdentity in invitees)
                    {
                        // Identities that have no person in storage are skipped silently.
                        var person = storage.Persons.Get(inviteeIdentity);
                        if (person != null)
                        {
                            // With no collection set, new items default to editable.
                            this.Items.InsertBefore(new PrincipalItem() { Principal = person, Editable = this.principalCollection?.IsEditing ?? true }, this.principalSearcher);
                            this.PrincipalCollection?.Principals.Add(person);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inserts the same item object that came from Matches. Setting SearchText to null then
        /// sends an empty result list to the callback, which empties Matches.
        /// </summary>
        public void DoSelectFromSearchResults(PrincipalItem selection)
        {
            if (selection != null)
            {
                this.Items.InsertBefore(selection, this.principalSearcher);
                this.PrincipalCollection?.Principals.Add(selection.Principal);
                this.principalSearcher.SearchText = null;
            }
        }
    }

    /// <summary>
    /// Wraps a Principal for display; Name and Tooltip are computed from it on each read, so
    /// Principal must be set first.
    /// </summary>
    public class PrincipalItem : BindingSource
    {
        public bool IsStatusPending 
        { 
            get
            {
                // Only a Person can be pending, and its status is compared case-sensitively with
                // "PENDING".
                return this.Principal is Brimeto.Connect.Data.Models.Person person ? (person.Status == "PENDING") : false;
            }
        }

        public string Name => this.Principal.GetName();

        public string Tooltip => this.Principal.GetTooltip();

        public Principal Principal { get; set; }

        public bool Editable { get; set; } = true;
    }

    public class PrincipalSearcher : BindingSource
    {
        private string searchText;

        public string SearchText
        {
            get => this.searchText;
            set
            {
                // A new list is built on every assignment, so the callback never receives a list
                // it was handed earlier.
                List<PrincipalItem> matchItems = new List<PrincipalItem>();

                // An assignment that doesn't change the text skips the search, but the callback
                // below still runs, with an empty list.
                if (this.SetValue(ref this.searchText, value))
                {
                    // Text shorter than two characters gives no matches; for example, "a" yields
                    // an empty list.
                    if ((value != null) && (value.Length > 1))
                    {
                        string lowerSearchTerm = value.ToLowerInvariant();
                        using (var storage = new Storage(this.ApplicationState.CurrentProjectPath))
                        {
                            // A person matches on a case-insensitive substring of email, first
                            // name or last name, after invalid persons are filtered out; people
                            // are listed before groups.
                            var people = storage.Persons.Where(pp => pp.IsValid()).Where(pp => pp.Email.ToLowerInvariant().Contains(lowerSearchTerm) || pp.FirstName.ToLowerInvariant().Contains(lowerSearchTerm) || pp.LastName.ToLowerInvariant().Contains(lowerSearchTerm)).Cast<Principal>().ToList();
                            var groups = storage.Groups.Where(gg => gg.IsValid() && gg.Name.ToLowerInvariant().Contains(lowerSearchTerm)).Cast<Principal>().ToList();

                            (people.Concat(groups)).ForEach(match => matchItems.Add(new PrincipalItem() { Principal = match }));
                        }
                    }
                }

                this.SearchResultCallback?.Invoke(matchItems);
            }
        }

        /// <summary>
        /// Must be set before SearchText receives two or more characters, because the search opens
        /// Storage with its project path.
        /// </summary>
        public IApplicationState ApplicationState { get; set; }

        public delegate void SearchResult(IEnumerable<PrincipalItem> result);
        public SearchResult SearchResultCallback { get; set; }
    }


}
