namespace Acoustics.Charting
{
    using App.Text;

    using Newtonsoft.Json;

    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Holds the runtime data of the running experiment
    /// </summary>
    internal class ExperimentSession
    {
        #region Properties

        /// <summary>
        /// Names of the variables selected for this experiment
        /// </summary>
        private List<string> variableNames = new List<string>();

        /// <summary>
        /// Gets or sets Variables property value
        /// </summary>
        private Dictionary<string, ReadingItem> variables = new Dictionary<string, ReadingItem>();

        /// <summary>
        /// Gets or sets IsTimed property value
        /// </summary>
        private bool isTimed = true;

        /// <summary>
        /// Gets or sets Time property value
        /// </summary>
        private int timeLimit = 1800;

        /// <summary>
        /// Gets or sets the elapsed time
        /// </summary>
        private int elapsedTime;

        /// <summary>
        /// Time spent per page
        /// </summary>
        private Dictionary<string, int> pageTimes = new Dictionary<string, int>();

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ExperimentSession"/> is dirty.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// Replacing this list changes which variables count as selected without touching
        /// Variables, which can hold items that are not listed.
        /// </summary>
        public List<string> VariableNames { get => variableNames; set => variableNames = value; }

        public Dictionary<string, ReadingItem> Variables => variables;

        public bool IsTimed { get => isTimed; set => isTimed = value; }

        public int TimeLimit { get => timeLimit; set => timeLimit = value; }

        public int ElapsedTime { get => elapsedTime; set => elapsedTime = value; }

        /// <summary>
        /// Returns the current dictionary; Reset builds a new one, so a reference held from before
        /// a reset stops reflecting the session.
        /// </summary>
        public Dictionary<string, int> NotCounts => pageTimes;

        public bool IsDirty { get => isDirty; set => isDirty = value; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExperimentSession"/> class.
        /// </summary>
        public ExperimentSession()
        {
            // Seeds the four page timers so their keys exist before anything reads or increments
            // them.
            ResetPageTimes();
        }

        #endregion Constructors

        #region Variables functions

        public ReadingItem GetVariable(string key)
        {
            return variables[key];
        }

        public float GetValue(string key)
        {
            return variables[key].Value;
        }

        public void AddVariable(ReadingItem variable)
        {
            // A variable with the same Key is replaced. The variable is not added to
            // VariableNames, so it stays unselected until its name is listed.
            variables[variable.Key] = variable;
        }

        public ReadingItem GetVariableAt(int index)
        {
            // The index is into VariableNames, not Variables; a listed name with no registered
            // variable throws KeyNotFoundException.
            string key = variableNames[index];
            return variables[key];
        }

        public ReadingItem GetVariableByName(string key)
        {
            return variables[key];
        }

        public float GetValueAt(int index)
        {
            string key = variableNames[index];
            return variables[key].Value;
        }

        public float GetValueByName(string key)
        {
            return variables[key].Value;
        }

        /// <summary>
        /// Resets the Variables
        /// </summary>
        public void Reset()
        {
            // Only selected variables are snapped back; unlisted ones keep their current values.
            foreach (string key in variableNames)
            {
                variables[key].SnapToMinimum();
            }

            elapsedTime = 0;
            ResetPageTimes();
            isDirty = false;
        }

        /// <summary>
        /// Resets the tabs timer
        /// </summary>
        private void ResetPageTimes()
        {
            pageTimes = new Dictionary<string, int>();
            pageTimes[StringTable.GetString438()] = 0;
            pageTimes[StringTable.GetString439()] = 0;
            pageTimes[StringTable.GetString440()] = 0;
            pageTimes[StringTable.GetString441()] = 0;
        }

        /// <summary>
        /// Gets the remaining time of the experiment
        /// </summary>
        public int RemainingTime()
        {
            // Goes negative once elapsed time passes the limit, for example 1800 - 1900 = -100.
            // IsTimed is not consulted.
            return timeLimit - elapsedTime;
        }

        /// <summary>
        /// Determines whether the variable is selected for this experiment
        /// </summary>
        public bool ContainsVariable(string key)
        {
            return variableNames.Contains(key);
        }

        /// <summary>
        /// Determines whether the variable is selected for this experiment
        /// </summary>
        public bool HasVariable(ReadingItem variable)
        {
            return variableNames.Contains(variable.Key);
        }

        /// <summary>
        /// Returns a list of variables that were not taken in the experiment
        /// </summary>
        public List<ReadingItem> UnlistedVariables()
        {
            List<ReadingItem> unlisted = new List<ReadingItem>();
            foreach (ReadingItem variable in variables.Values)
            {
                if (!HasVariable(variable))
                {
                    unlisted.Add(variable);
                }
            }

            return unlisted;
        }

        #endregion Variables functions

        /// <summary>
        /// Gets the JSON string of the variables, the time limit and IsTimed
        /// </summary>
        public string ToJson()
        {
            // Every registered variable is written, selected or not; VariableNames, elapsed time
            // and page times are not included.
            Dictionary<string, object> values = new Dictionary<string, object>();
            values[StringTable.GetString838()] = timeLimit;
            values[StringTable.GetString844()] = isTimed;
            Dictionary<string, string> variableValues = new Dictionary<string, string>();
            foreach (string key in variables.Keys)
            {
                variableValues[key] = variables[key].ToJson();
            }

            values[StringTable.GetString845()] = variableValues;
            return JsonConvert.SerializeObject(values);
        }

        /// <summary>
        /// Reads the JSON string of the variables, the time limit and IsTimed
        /// </summary>
        public void FromJson(string json)
        {
            Dictionary<string, object> values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            // Json.NET reads whole numbers as long, hence the conversion; a value outside the int
            // range throws OverflowException.
            timeLimit = Convert.ToInt32(values[StringTable.GetString838()]);
            isTimed = Convert.ToBoolean(values[StringTable.GetString844()]);
            // A nested object comes back as a JObject, so it must be converted explicitly.
            Dictionary<string, string> variableValues = ((Newtonsoft.Json.Linq.JObject)values[StringTable.GetString845()]).ToObject<Dictionary<string, string>>();
            // Each key must already be registered through AddVariable. An unknown key throws after
            // TimeLimit and IsTimed have already been replaced.
            foreach (string key in variableValues.Keys)
            {
                variables[key].FromJson(variableValues[key]);
            }
        }
    }
}
