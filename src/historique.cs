/*
 * Maps one row of the dbo.historique table for LINQ to SQL: one ticker's price fields on one date.
 * GoogleFI.ExportMDF creates one per ticker and date, sets Indice and Date, and fills only the
 * price fields whose names were requested before queuing it with InsertOnSubmit. Every setter
 * raises PropertyChanging before it stores a new value and PropertyChanged after it, so a data
 * context watching the object sees the value before it changes.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using System.Data.SqlClient;

namespace GoogleFiMag
{
    /// <summary>
    /// The mapping takes Indice and Date together as the row's key, so one object stands for one
    /// ticker on one date.
    /// </summary>
    [Table(Name = "dbo.historique")]
    public class historique : INotifyPropertyChanging, INotifyPropertyChanged
    {
        /// <summary>
        /// This single empty-named instance is shared by every change notification, so no new
        /// arguments object is allocated on each set.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private string _Indice;
        private System.DateTime _Date;
        /// <summary>
        /// The price fields are nullable, so a field left out of the requested list stays null
        /// rather than zero when the row is written.
        /// </summary>
        private System.Nullable<double> _PriceOpen;
        private System.Nullable<double> _High;
        private System.Nullable<double> _Low;
        private System.Nullable<double> _PriceClose;
        private System.Nullable<double> _Volume;

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        public historique()
        {
        }
        /// <summary>
        /// The ticker text is part of the key and may not be null in the column, declared as
        /// VarChar(50).
        /// </summary>
        [Column(Storage = "_Indice", DbType = "VarChar(50) NOT NULL", CanBeNull = false, IsPrimaryKey = true)]
        public string Indice
        {
            get
            {
                return this._Indice;
            }
            set
            {
                // Setting a value equal to the current one raises no events, so assigning the same
                // value twice leaves the object untouched for change tracking.
                if ((this._Indice != value))
                {
                    this.SendPropertyChanging();
                    this._Indice = value;
                    this.SendPropertyChanged("Indice");
                }
            }
        }
        [Column(Storage = "_Date", DbType = "DateTime NOT NULL", IsPrimaryKey = true)]
        public System.DateTime Date
        {
            get
            {
                return this._Date;
            }
            set
            {
                if ((this._Date != value))
                {
                    this.SendPropertyChanging();
                    this._Date = value;
                    this.SendPropertyChanged("Date");
                }
            }
        }
        [Column(Storage = "_PriceOpen", DbType = "Float")]
        public System.Nullable<double> PriceOpen
        {
            get
            {
                return this._PriceOpen;
            }
            set
            {
                // Nullable comparison treats two nulls as equal but null and a number as
                // different, so replacing null with 0 still raises both events.
                if ((this._PriceOpen != value))
                {
                    this.SendPropertyChanging();
                    this._PriceOpen = value;
                    this.SendPropertyChanged("PriceOpen");
                }
            }
        }
        [Column(Storage = "_High", DbType = "Float")]
        public System.Nullable<double> High
        {
            get
            {
                return this._High;
            }
            set
            {
                if ((this._High != value))
                {
                    this.SendPropertyChanging();
                    this._High = value;
                    this.SendPropertyChanged("High");
                }
            }
        }
        [Column(Storage = "_Low", DbType = "Float")]
        public System.Nullable<double> Low
        {
            get
            {
                return this._Low;
            }
            set
            {
                if ((this._Low != value))
                {
                    this.SendPropertyChanging();
                    this._Low = value;
                    this.SendPropertyChanged("Low");
                }
            }
        }
        [Column(Storage = "_PriceClose", DbType = "Float")]
        public System.Nullable<double> PriceClose
        {
            get
            {
                return this._PriceClose;
            }
            set
            {
                if ((this._PriceClose != value))
                {
                    this.SendPropertyChanging();
                    this._PriceClose = value;
                    this.SendPropertyChanged("PriceClose");
                }
            }
        }
        [Column(Storage = "_Volume", DbType = "Float")]
        public System.Nullable<double> Volume
        {
            get
            {
                return this._Volume;
            }
            set
            {
                if ((this._Volume != value))
                {
                    this.SendPropertyChanging();
                    this._Volume = value;
                    this.SendPropertyChanged("Volume");
                }
            }
        }
        /// <summary>
        /// Raising is skipped when no handler is attached, so the setters also work on objects no
        /// context tracks.
        /// </summary>
        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }
        
        /// <summary>
        /// A new arguments object carries the changed property's name, unlike the shared one used
        /// before the change.
        /// </summary>
        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
