using System;

namespace MinervaLib.TorleZa
{
    /// <summary>
    /// Attribute used to mark the properties of a report that can be edited at any given moment
    /// </summary>
    public class Editable : System.Attribute
    {
        /// <summary>
        /// Name of the property as it will be displayed in the UI.
        /// </summary>
        public string FriendlyName { get; private set; }
        
        /// <summary>
        /// Id of the config item in the Settings class that holds the allowed min and max values for this parameter.
        /// </summary>
        public string ConfigItemId { get; private set; }
        
        /// <summary>
        /// Whether the TextBox must have a valid value before it is saved.
        /// </summary>
        public bool Required { get; set; } = false;

        /// <summary>
        /// Minimum value accepted.
        /// </summary>
        public double MinValue { get; set; } = Double.MinValue;

        /// <summary>
        /// Maximum value accepted.
        /// </summary>
        public double MaxValue { get; set; } = Double.MaxValue;

        /// <summary>
        /// Constructor that creates an editable report with convenient values.
        /// </summary>
        /// <param name="friendlyName">Name.</param>
        /// <param name="configItemId">Configured item id.</param>
        /// <param name="required">Required.</param>
        public Editable(string friendlyName, string configItemId, bool required = false)
        {
            // Both constructors leave MinValue and MaxValue at the full double range unless
            // explicit bounds are passed.
            this.FriendlyName = friendlyName;
            this.ConfigItemId = configItemId;
            Required = required;
        }

        /// <summary>
        /// Constructor that creates an editable report with a range of accepted values.
        /// </summary>
        /// <param name="friendlyName">Name.</param>
        /// <param name="configItemId">Configured item id.</param>
        /// <param name="min">Min.</param>
        /// <param name="max">Max.</param>
        /// <param name="required">Required.</param>
        public Editable(string friendlyName, string configItemId, double min, double max, bool required = false)
        {
            this.FriendlyName = friendlyName;
            this.ConfigItemId = configItemId;
            Required = required;
            // Bounds are stored as given; nothing here checks that min is not greater than max.
            MinValue = min;
            MaxValue = max;
        }
    }
}
