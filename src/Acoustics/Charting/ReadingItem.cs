namespace Acoustics.Charting
{
    using App.Text;

    using Newtonsoft.Json;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Stores the details of variables in memory
    /// </summary>
    internal class ReadingItem
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the variable.
        /// </summary>
        private string name;

        /// <summary>
        /// Gets or sets the unit of the variable.
        /// </summary>
        private string unit;

        /// <summary>
        /// Gets or sets the value of the variable.
        /// </summary>
        private float currentValue;

        /// <summary>
        /// Gets or sets the identifier of the variable.
        /// </summary>
        private string key;

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        private float max;

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        private float min;

        /// <summary>
        /// Gets or sets the step.
        /// </summary>
        private float step;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is category.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is category; otherwise, <c>false</c>.
        /// </value>
        private bool isCategorical;

        /// <summary>
        /// List of categories for the variable
        /// </summary>
        private List<string> categories = new List<string>();

        /// <summary>
        /// Gets or sets the constant group.
        /// </summary>
        /// <value>The constant group.</value>
        private Experiment.ConstantGroup group;

        /// <summary>
        /// Gets or sets a value indicating whether the variable is negated.
        /// </summary>
        private bool isNegated = false;

        public string Name { get => name; set => name = value; }

        public string Unit { get => unit; set => unit = value; }

        public float Value { get => currentValue; set => currentValue = value; }

        public string Key { get => key; set => key = value; }

        public float Max { get => max; set => max = value; }

        public float Min { get => min; set => min = value; }

        public float Step { get => step; set => step = value; }

        public bool IsCategorical { get => isCategorical; set => isCategorical = value; }

        /// <summary>
        /// The setter stores the caller's list reference as given; only Clone copies it.
        /// </summary>
        public List<string> Categories { get => categories; set => categories = value; }

        public Experiment.ConstantGroup Group { get => group; set => group = value; }

        public bool IsNegated { get => isNegated; set => isNegated = value; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadingItem" /> class.
        /// </summary>
        /// <param name="key">The Identifier of this variable.</param>
        /// <param name="name">The Name of this variable.</param>
        /// <param name="unit">The Unit of this variable.</param>
        /// <param name="value">The variable's Value.</param>
        /// <param name="group">The Constant group.</param>
        /// <param name="negated">Whether the variable is negated.</param>
        public ReadingItem(string key, string name, string unit, float value = 0, Experiment.ConstantGroup group = Experiment.ConstantGroup.None, bool negated = false)
        {
            // Min, max and step stay 0 and categories stays empty. With that range NormalizedValue
            // returns 0 and SnapToMinimum leaves the value unchanged.
            this.key = key;
            this.name = name;
            this.unit = unit;
            currentValue = value;
            this.group = group;
            isNegated = negated;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadingItem" /> class.
        /// </summary>
        public ReadingItem()
        {
        }

        #endregion Constructors

        /// <summary>
        /// Returns the Value rounded to 2 decimal.
        /// </summary>
        /// <returns>
        /// Rounded Value
        /// </returns>
        public float RoundedValue() => Convert.ToSingle(Math.Round(currentValue, 2));

        /// <summary>
        /// Gets the value in percentage with respect to the range.
        /// </summary>
        public float NormalizedValue()
        {
            // Returns a fraction rather than a percent and does not clamp. For example, min 10,
            // max 30 and value 15 give 0.25, while value 40 gives 1.5.
            float range = max - min;
            // When max <= min the result is 0, which avoids dividing by zero or a negative range.
            if (range <= 0)
            {
                return 0;
            }

            return (currentValue - min) / range;
        }

        #region Formatted name

        /// <summary>
        /// Gets the identifier and unit of variable
        /// </summary>
        /// <param name="suffix">The text appended at the end</param>
        public string FormatKey(string suffix = "")
        {
            // A null or empty unit gives key + suffix. Otherwise format 846 receives key as {0},
            // suffix as {1} and unit as {2}.
            if (string.IsNullOrEmpty(unit))
            {
                return key + suffix;
            }

            return string.Format(StringTable.GetString846(), key, suffix, unit);
        }

        /// <summary>
        /// Gets the name and unit of variable
        /// </summary>
        /// <param name="suffix">The text appended at the end</param>
        public string FormatName(string suffix = "")
        {
            if (string.IsNullOrEmpty(unit))
            {
                return name + suffix;
            }

            return string.Format(StringTable.GetString846(), name, suffix, unit);
        }

        /// <summary>
        /// Gets the name and identifier of variable
        /// </summary>
        public string FormatLabel(string separator = ", ")
        {
            // Format 847 takes name, separator and key. Format 848 adds unit as {3}.
            if (string.IsNullOrEmpty(unit))
            {
                return string.Format(StringTable.GetString847(), name, separator, key);
            }

            return string.Format(StringTable.GetString848(), name, separator, key, unit);
        }

        #endregion Formatted name

        /// <summary>
        /// Resets the value.
        /// </summary>
        public void SnapToMinimum()
        {
            // The value snaps to min only when step is non-zero.
            currentValue = step != 0 ? min : currentValue;
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        public ReadingItem Clone()
        {
            ReadingItem clone = new ReadingItem(key, name, unit, currentValue, group, isNegated);
            clone.Min = min;
            clone.Max = max;
            clone.Step = step;
            clone.IsCategorical = isCategorical;
            // Copies into a new list, so changing the clone's categories leaves the original
            // unchanged.
            clone.Categories = categories.ToArray().ToList();
            return clone;
        }

        /// <summary>
        /// Serializes the model properties to JSON.
        /// </summary>
        /// <returns>
        /// The json string.
        /// </returns>
        public string ToJson() => JsonConvert.SerializeObject(new Dictionary<string, object>
        {
            [StringTable.GetString148()] = name,
            [StringTable.GetString849()] = unit,
            [StringTable.GetString850()] = currentValue,
            [StringTable.GetString851()] = key,
            [StringTable.GetString111()] = min,
            [StringTable.GetString656()] = max,
            [StringTable.GetString657()] = step,
            [StringTable.GetString852()] = isCategorical,
            [StringTable.GetString853()] = categories,
            [StringTable.GetString854()] = group.ToString()
        });

        /// <summary>
        /// Converts the json string to values
        /// </summary>
        public void FromJson(string json)
        {
            // Every key written by ToJson must be present, or the indexer throws
            // KeyNotFoundException. Json.NET returns numbers as double or long, and
            // Convert.ToSingle narrows them.
            Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            name = values[StringTable.GetString148()]?.ToString();
            unit = values[StringTable.GetString849()]?.ToString();
            currentValue = Convert.ToSingle(values[StringTable.GetString850()]);
            key = values[StringTable.GetString851()]?.ToString();
            min = Convert.ToSingle(values[StringTable.GetString111()]);
            max = Convert.ToSingle(values[StringTable.GetString656()]);
            step = Convert.ToSingle(values[StringTable.GetString657()]);
            isCategorical = Convert.ToBoolean(values[StringTable.GetString852()]);
            // Categories arrive as a JArray, so the JSON value must be an array.
            categories = ((Newtonsoft.Json.Linq.JArray)values[StringTable.GetString853()]).ToObject<List<string>>();
            // Parses the enum name ToJson wrote, ignoring case. An unknown name makes Enum.Parse
            // throw.
            group = (Experiment.ConstantGroup)Enum.Parse(typeof(Experiment.ConstantGroup), values[StringTable.GetString854()].ToString(), true);
        }
    }
}
