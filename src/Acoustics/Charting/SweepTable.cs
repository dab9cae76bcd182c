/*
 * Holds one swept data set: the input runs from a minimum to a maximum in fixed steps, and each
 * variable maps row indices to float values. A row with no key counts as an empty cell. The first
 * variable in the list is the input; FillFirstVariable writes its stepped values, and
 * InitializeResults also empties every other column. Cells are addressed either by position in the
 * variable list or by variable key. Data tables, comparison views, clones, agreement scores and
 * JSON round-trips are all derived from the step count and these per-variable dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using App.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Acoustics.Charting
{
    // 实验数据类，可以存储实验过程中的自变量数据和因变量数据
    class SweepTable
    {

        // 表格样式下各列名称（用于保存表格参数）
        private const String MinInputColumn = "min_input";
        private const String MaxInputColumn = "max_input";
        private const String StepInputColumn = "step_input";
        private const String VariableColumn = "variable";
        private const String ResultColumn = "result";

        // 自变量信息，包含自变量最小值、最大值、步长
        private float minValue = 0;
        private float maxValue = 0;
        private float stepValue = 0;

        // 变量集合，包含所有变量的名称、是否是最终结果等信息
        private List<ReadingItem> variables = new List<ReadingItem>();

        // 数据集合，{变量名，{因变量编号，数据值}}
        private Dictionary<String, Dictionary<int, float>> results = new Dictionary<String, Dictionary<int, float>>();

        public float GetMinValue()
        {
            return this.minValue;
        }

        public void SetMinValue(float value)
        {
            this.minValue = value;
        }

        public float GetMaxValue()
        {
            return this.maxValue;
        }

        public void SetMaxValue(float value)
        {
            this.maxValue = value;
        }

        public float GetStepValue()
        {
            return this.stepValue;
        }

        public void SetStepValue(float value)
        {
            this.stepValue = value;
        }

        public List<ReadingItem> GetVariables()
        {
            return this.variables;
        }

        public void SetVariables(List<ReadingItem> variables)
        {
            // Replaces the list but leaves results untouched, so every new key needs a results
            // entry before its cells are read or written.
            this.variables = variables;
        }

        public Dictionary<String, Dictionary<int, float>> GetResults()
        {
            // Returns the live dictionary, so changes made by callers show up in this table.
            return this.results;
        }

        // -------------------- 以下为保存、获取参数信息的方法 --------------------

        public int CountSteps()
        {
            // A zero step means no rows. Otherwise the count is (max - min) / step rounded to the
            // nearest integer, plus one so that both ends are counted; min 0, max 10 and step 2.5
            // give 5 rows. Convert.ToInt32 rounds halves to even, so a quotient of 2.5 gives 3
            // rows.
            if (this.stepValue.Equals(0f))
            {
                return 0;
            }
            return Convert.ToInt32((maxValue - minValue) / stepValue) + 1;
        }

        // 获取变量
        public ReadingItem FindVariable(String name)
        {
            // Searches linearly by exact, case-sensitive key and returns the first match, or null
            // if none matches.
            foreach (ReadingItem variable in variables)
            {
                if (variable.Key.Equals(name))
                {
                    return variable;
                }
            }
            return null;
        }

        // 变量名列表
        public List<String> GetColumnNames()
        {
            List<String> names = new List<String>();
            List<String> lowerNames = new List<String>();
            // The first name heads the row-number column. Each variable's formatted key follows,
            // and a variable is reformatted with a second string-table entry when its name matches
            // an earlier name ignoring case.
            names.Add(StringTable.GetString182());
            foreach (ReadingItem variable in variables)
            {
                String text = variable.FormatKey(StringTable.GetString0());
                String lower = text.ToLower();
                if (lowerNames.Contains(lower))
                {
                    text = variable.FormatKey(StringTable.GetString45());
                    lower = text.ToLower();
                }
                lowerNames.Add(lower);
                names.Add(text);
            }
            return names;
        }

        public void AddVariable(ReadingItem variable)
        {
            this.variables.Add(variable);
            // Each added variable gets an empty column. Adding a duplicate key resets that
            // column's data while both entries stay in the list.
            this.results[variable.Key] = new Dictionary<int, float>();
        }

        public bool HasValue(int column, int row)
        {
            // The column index counts only the variables, so it excludes ToDataTable's row-number
            // column. An index out of range or an unknown name throws.
            ReadingItem key = variables[column];
            return results[key.Key].ContainsKey(row);
        }

        public bool HasValue(String name, int row)
        {
            return results[name].ContainsKey(row);
        }

        public String GetValueText(int column, int row)
        {
            if (!this.HasValue(column, row))
            {
                return StringTable.GetString0();
            }
            ReadingItem key = variables[column];
            // Concatenation formats the float with the current culture.
            return results[key.Key][row] + "";
        }

        public String GetValueText(String name, int row)
        {
            if (!this.HasValue(name, row))
            {
                return StringTable.GetString0();
            }
            return results[name][row] + "";
        }

        public void SetValue(int column, int row, float value)
        {
            ReadingItem key = variables[column];
            results[key.Key][row] = value;
        }

        public void SetValue(String name, int row, float value)
        {
            results[name][row] = value;
        }

        public void SetValueText(int column, int row, String text)
        {
            float v;
            // Text that float.TryParse rejects, an empty cell included, removes the stored value
            // rather than saving a default, so that cell reads as missing afterwards.
            bool isSuccess = float.TryParse(text, out v);
            ReadingItem key = variables[column];
            if (isSuccess)
            {
                results[key.Key][row] = v;
            }
            else
            {
                if (results[key.Key].ContainsKey(row))
                {
                    results[key.Key].Remove(row);
                }
            }
        }

        public void SetValueText(String name, int row, String text)
        {
            float v;
            bool isSuccess = float.TryParse(text, out v);
            if (isSuccess)
            {
                results[name][row] = v;
            }
            else
            {
                if (results[name].ContainsKey(row))
                {
                    results[name].Remove(row);
                }
            }
        }

        public DataTable ToDataTable()
        {
            List<String> names = GetColumnNames();
            int count = names.Count;
            Type[] array = new Type[count];
            DataTable dataTable = new DataTable();
            dataTable.CaseSensitive = true;
            for (int i = 0; i < count; i++)
            {
                array[i] = typeof(String);
                // Every column holds strings. The first two, the row number and the input
                // variable, are read-only.
                dataTable.Columns.Add(names[i], array[i]).ReadOnly = i <= 1;
            }

            // Builds one row per step. The displayed row numbers start at 1 while result keys
            // start at 0, and column k reads variable k - 1.
            for (int j = 0; j < CountSteps(); j++)
            {
                DataRow dataRow = dataTable.NewRow();
                for (int k = 0; k < count; k++)
                {
                    if (k == 0)
                    {
                        dataRow[k] = (j + 1) + StringTable.GetString0();
                    }
                    else
                    {
                        ReadingItem variable = variables[k - 1];
                        if (results[variable.Key].ContainsKey(j))
                        {
                            dataRow[k] = results[variable.Key][j] + StringTable.GetString0();
                        }
                        else
                        {
                            dataRow[k] = StringTable.GetString0();
                        }
                    }
                }
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }

        // 表格样式下各列名称
        public DataTable ToComparisonTable(String xName, String yName)
        {
            DataTable dataTable = new DataTable();
            ReadingItem x = this.FindVariable(xName);
            ReadingItem y = this.FindVariable(yName);
            dataTable.Columns.Add(String.Format(StringTable.GetColumnHeaderFormat(), x.Key), typeof(String)).ReadOnly = true;
            bool flag = x.Key.ToLower().Equals(y.Key.ToLower());
            // When the x and y keys match ignoring case, the y header gets an extra suffix so the
            // two column titles differ.
            dataTable.Columns.Add(String.Format(StringTable.GetColumnHeaderFormat(), y.Key + (flag ? StringTable.GetString45() : StringTable.GetString0())), typeof(String)).ReadOnly = true;
            for (int i = 0; i < this.CountSteps(); i++)
            {
                DataRow dataRow = dataTable.NewRow();
                dataRow[0] = this.GetValueText(xName, i);
                dataRow[1] = this.GetValueText(yName, i);
                dataTable.Rows.Add(dataRow);
            }
            return dataTable;
        }

        // 生成自变量数据值列表
        public List<float> GetSteps()
        {
            List<float> list = new List<float>();
            int count = this.CountSteps();
            for (int i = 0; i < count; i++)
            {
                // Each value is computed as min + i * step rather than by adding step repeatedly.
                // Min 0, max 1 and step 0.25 give 0, 0.25, 0.5, 0.75 and 1.
                list.Add(this.minValue + i * this.stepValue);
            }
            return list;
        }

        // 生成所有变量的空数据列表
        public void InitializeResults()
        {
            // FillFirstVariable overwrites only rows 0 to count - 1 of the input column. Each
            // other column gets a new empty dictionary.
            this.FillFirstVariable();
            for (int i = 1; i < this.variables.Count; i++)
            {
                ReadingItem key = this.variables[i];
                this.results[key.Key] = new Dictionary<int, float>();
            }
        }

        // 获取自变量
        public ReadingItem GetFirstVariable()
        {
            // Throws when the table has no variables.
            return this.variables[0];
        }

        // 生成自变量数据
        public void FillFirstVariable()
        {
            int count = this.CountSteps();
            List<float> list = this.GetSteps();
            ReadingItem key = this.GetFirstVariable();
            for (int i = 0; i < count; i++)
            {
                this.SetValue(key.Key, i, list[i]);
            }
        }

        // 深拷贝一份数据
        public SweepTable Clone()
        {
            // Variables are copied through ReadingItem.Clone and AddVariable, so each starts with
            // an empty column. Values are then copied one at a time into new dictionaries that the
            // original does not share.
            SweepTable copy = new SweepTable();
            foreach (ReadingItem item2 in this.variables)
            {
                copy.AddVariable(item2.Clone());
            }
            copy.SetMinValue(this.minValue);
            copy.SetMaxValue(this.maxValue);
            copy.SetStepValue(this.stepValue);
            foreach (String item in this.results.Keys)
            {
                Dictionary<int, float> dictionary = this.results[item];
                foreach (int item3 in dictionary.Keys)
                {
                    copy.SetValue(item, item3, dictionary[item3]);
                }
            }
            return copy;
        }

        // 获取变量数据
        public float[] GetValues(String name, float missing = float.MaxValue)
        {
            // Returns one slot per step. Empty rows hold missing, which is float.MaxValue by
            // default.
            int count = this.CountSteps();
            float[] array = new float[count];
            Dictionary<int, float> dictionary = this.results[name];
            for (int i = 0; i < count; i++)
            {
                array[i] = (dictionary.ContainsKey(i) ? dictionary[i] : missing);
            }
            return array;
        }

        // 获取变量中的有效数据数
        public int CountValues(String name)
        {
            int count = this.CountSteps();
            int num = 0;
            Dictionary<int, float> dictionary = this.results[name];
            for (int i = 0; i < count; i++)
            {
                num += (dictionary.ContainsKey(i) ? 1 : 0);
            }
            return num;
        }

        // 计算所有变量中都有数据的行数
        public int CountMatchingSteps(String[] names)
        {
            // A row is counted only when every named variable has a value in it, so an empty names
            // array counts every row.
            int count = this.CountSteps();
            int num = 0;
            for (int i = 0; i < count; i++)
            {
                bool flag = true;
                foreach (String key in names)
                {
                    Dictionary<int, float> dictionary = this.results[key];
                    flag = (flag && dictionary.ContainsKey(i));
                }
                num += (flag ? 1 : 0);
            }
            return num;
        }

        /**
         * 与另一份数据比较，返回 数据填充率，即数据值相同的个数 / 总个数
         * @param other 对比数据
         * @param includeInput 是否包含自变量
         */
        public float ComputeAgreement(SweepTable other, bool includeInput = false)
        {
            // The denominator is steps times the non-input variables, plus the steps again when
            // the input is included; for example, 5 steps and 3 variables give 10 cells, or 15
            // with the input. The other table must contain every key of this table and at least as
            // many steps.
            int count = this.CountSteps();
            int num = count * (this.GetVariables().Count - 1);
            if (includeInput)
            {
                num += count;
            }
            float num2 = 0f;
            for (int i = 0; i < count; i++)
            {
                int num3 = -1;
                foreach (ReadingItem item in this.GetVariables())
                {
                    num3++;
                    if (includeInput || num3 != 0)
                    {
                        float num4 = this.GetValues(item.Key)[i];
                        float num5 = other.GetValues(item.Key)[i];
                        // A cell scores 1 when IsApproximatelyEqual accepts the two values with
                        // tolerance 0.05. Missing cells compare as the float.MaxValue placeholder.
                        num2 += (AcousticMath.IsApproximatelyEqual((double)num5, (double)num4, 0.05) ? 1 : 0);
                    }
                }
            }
            return num2 / (float)num;
        }

        /// <summary>
        /// 保存当前实验状态
        /// </summary>
        /// <returns>保存的JSON字符串</returns>
        public String ToJson()
        {
            // Variables are stored as an array of their own JSON strings nested inside this
            // object. Results serialise as nested objects whose row numbers become property names.
            return JsonConvert.SerializeObject(new Dictionary<String, object>
            {
                { StringTable.GetMinKey(), minValue },
                { StringTable.GetMaxKey(), maxValue },
                { StringTable.GetStepKey(), stepValue },
                { StringTable.GetVariablesKey(), (from v in variables select v.ToJson()).ToArray() },
                { StringTable.GetResultsKey(), results }
            });
        }

        /// <summary>
        /// 恢复实验状态
        /// </summary>
        /// <param name="state">恢复状态的JSON字符串</param>
        public void FromJson(string state)
        {
            // Reverses ToJson. Newtonsoft reads numbers back as boxed values, so Convert.ToSingle
            // narrows them. Each variable string is parsed by ReadingItem.FromJson, and the
            // results JObject is converted with its row keys turned back into ints.
            Dictionary<String, Object> data = JsonConvert.DeserializeObject<Dictionary<String, Object>>(state);
            this.minValue = (Convert.ToSingle(data[StringTable.GetMinKey()]));
            this.maxValue = (Convert.ToSingle(data[StringTable.GetMaxKey()]));
            this.stepValue = (Convert.ToSingle(data[StringTable.GetStepKey()]));
            this.variables = new List<ReadingItem>();
            foreach (String json in (data[StringTable.GetVariablesKey()] as JArray).ToObject<String[]>())
            {
                ReadingItem variable = new ReadingItem();
                variable.FromJson(json);
                this.variables.Add(variable);
            }
            this.results = (data[StringTable.GetResultsKey()] as JObject).ToObject<Dictionary<String, Dictionary<int, float>>>();
        }
    }
}
