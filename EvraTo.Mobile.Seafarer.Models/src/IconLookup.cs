/*
 * Defines a selectable icon entry that is both a SQLite row (Id, Name, Description, IconUrl) and a
 * bindable UI item; each setter goes through SetProperty, which raises PropertyChanged only when
 * the value changes. IconUri, SelectionColor and IsSelected are marked Ignore, so they are never
 * stored.
 */
using System;
using Xamarin.Forms;
using Prism.Mvvm;
using SQLite;

namespace EvraTo.Mobile.Seafarer.Models
{
    public class IconLookUp : BindableBase
    {
        private string id;
        
        [PrimaryKey]
        [Column("Id")]
        public string Id
        {
            get { return id; }
            set { SetProperty(ref id, value); }
        }

        private string _name;
        
        [Column("Name")]
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private string _description;

        [Column("Description")]
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        private string _iconUrl;

        [Column("IconUrl")]
        public string IconUrl
        {
            get { return _iconUrl; }
            set { SetProperty(ref _iconUrl, value); }
        }

        private Uri _iconUri;

        [Ignore]
        public Uri IconUri
        {
            // Each read builds a new Uri from IconUrl, which must hold an absolute URI; a null or
            // relative value makes the Uri constructor throw.
            get { return new Uri(this.IconUrl); }
            set { SetProperty(ref _iconUri, value); }
        }

        /// <summary>
        /// Items start light gray and unselected.
        /// </summary>
        private Color _selectionColor = Color.LightGray;

        [Ignore]
        public Color SelectionColor
        {
            get { return _selectionColor; }
            set { SetProperty(ref _selectionColor, value); }
        }

        private bool _isSelected = false;

        [Ignore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
