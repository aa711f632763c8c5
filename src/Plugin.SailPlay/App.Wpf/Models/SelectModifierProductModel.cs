/*
 * Lets the user pick how many of each modifier in one group modifier to attach to a new order
 * product, within a per-item maximum and a group-wide total maximum. The picks are then written
 * into an edit session. The constructor copies the group's name and limits and builds one
 * SelectedModifierItem per group item, starting at its default amount. AddModifier, RemoveModifier
 * and ClearModifiers change counts, recompute SelectedModifiers as the sum of counts, and replace
 * ModifiersItems with a new collection over the same items so a change notification is raised.
 * AcceptModifierToOrder commits the non-zero counts.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Plugin.SailPlay.App.Models;

namespace Plugin.SailPlay.App.Wpf.Models
{
    public class SelectModifierProductModel : BaseModel
    {
        #region Private Fields

        private readonly IEditSession _editSession;
        private readonly INewOrderProductItemStub _product;
        private readonly IOperationService _operationService;
        private readonly IOrder _order;
        private int _maxModifiers = 1;
        private ObservableCollection<SelectedModifierItem> _modifiersItems;
        /// <summary>
        /// Sum of all item counts; it starts at 0 regardless of default amounts and is recomputed
        /// only by the count-changing methods.
        /// </summary>
        private int _selectedModifiers = 0;
        private int _minModifiers = 0;
        private string _productName;

        #endregion Private Fields

        #region Public Properties

        public ObservableCollection<SelectedModifierItem> ModifiersItems
        {
            get => _modifiersItems;
            set
            {
                _modifiersItems = value;
                OnPropertyChanged(nameof(ModifiersItems));
            }
        }

        public int MaxModifiers
        {
            get => _maxModifiers;
            set
            {
                _maxModifiers = value;
                OnPropertyChanged(nameof(MaxModifiers));
            }
        }

        public int SelectedModifiers
        {
            get => _selectedModifiers;
            set
            {
                _selectedModifiers = value;
                OnPropertyChanged(nameof(SelectedModifiers));
            }
        }

        public int MinModifiers
        {
            get => _minModifiers;
            set
            {
                _minModifiers = value;
                OnPropertyChanged(nameof(MinModifiers));
            }
        }

        public string ProductName
        {
            get => _productName;
            set
            {
                _productName = value;
                OnPropertyChanged(nameof(ProductName));
            }
        }

        #endregion Public Properties

        #region Constructors

        public SelectModifierProductModel()
        {
        }

        public SelectModifierProductModel(
            IGroupModifier groupModifier,
                 INewOrderProductItemStub product,
            IOrder order,
            Action<Exception> onError,
            IEditSession session,
            IOperationService operationService)
        {
            _editSession = session;
            _product = product;
            _operationService = operationService;
            _order = order;
            ProductName = groupModifier.ProductGroup.Name;
            MaxModifiers = groupModifier.MaximumAmount;
            MinModifiers = groupModifier.MinimumAmount;
            ModifiersItems = new ObservableCollection<SelectedModifierItem>(
                groupModifier
                .Items.Select(s => new SelectedModifierItem
                {
                    Id = s.Product.Id,
                    Name = s.Product.Name,
                    MaxCount = s.MaximumAmount,
                    Count = s.DefaultAmount,
                    ModifierGroup = groupModifier.ProductGroup.Id
                }).ToList());
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Zeroes every count in place, then rewraps the same items and recomputes the total, which
        /// becomes 0.
        /// </summary>
        public void ClearModifiers()
        {
            ModifiersItems.ToList().ForEach(s => s.Count = 0);
            ModifiersItems = new ObservableCollection<SelectedModifierItem>(ModifiersItems);
            SelectedModifiers = ModifiersItems.Sum(s => s.Count);
        }

        /// <summary>
        /// Does nothing unless the argument is a Window. Each item with a positive count becomes
        /// one modifier entry in the edit session, attached to the stored product stub, with its
        /// product and group looked up by id; the session is not submitted here.
        /// </summary>
        public void AcceptModifierToOrder(object obj)
        {
            Window window = obj as Window;
            if (window != null)
            {
                foreach (var m in ModifiersItems.Where(q => q.Count > 0))
                {
                    var product = _operationService.GetProductById(m.Id);
                    var group = _operationService.GetProductGroupById(m.ModifierGroup);
                    _editSession.AddOrderModifierItem(m.Count, product, group, _order, _product);
                }

                window.Close();
            }
        }

        /// <summary>
        /// Both limits must allow another unit. With MaxCount 2 and Count 2, or with MaxModifiers 3
        /// and SelectedModifiers 3, nothing changes. An id that matches no item makes the lifted
        /// comparison false, so nothing changes then either.
        /// </summary>
        public void AddModifier(object modifierId)
        {
            Guid.TryParse(modifierId.ToString(), out Guid id);
            var searchModifier = ModifiersItems.FirstOrDefault(q => q.Id == id);
            if ((searchModifier?.Count) < searchModifier?.MaxCount && SelectedModifiers < MaxModifiers)
            {
                searchModifier.Count++;
                SelectedModifiers = ModifiersItems.Sum(s => s.Count);
                ModifiersItems = new ObservableCollection<SelectedModifierItem>(ModifiersItems);
            }
        }

        /// <summary>
        /// Decrements the matched item and recomputes the total without checking any limit.
        /// </summary>
        public void RemoveModifier(object modifierId)
        {
            Guid.TryParse(modifierId.ToString(), out Guid id);
            var searchModifier = ModifiersItems.FirstOrDefault(q => q.Id == id);
            searchModifier.Count--;
            SelectedModifiers = ModifiersItems.Sum(s => s.Count);
            ModifiersItems = new ObservableCollection<SelectedModifierItem>(ModifiersItems);
        }

        #endregion Public Methods
    }
}
