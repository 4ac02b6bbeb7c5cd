/*
 * Builds the router matrix as a grid of radio buttons, with one column per output (1–32) and one
 * row per input (0–25). It keeps the grid in step with the model. CreateGrid adds the titles,
 * rows, columns and buttons and records each button under an "output::input" key. SetDefaults then
 * checks the button for each output's current input. A click parses the button's key and passes
 * the output and input to Model.SetOutput.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using brareTro.Infrastructure;

using System.Windows;
using System.Windows.Controls;

namespace brareTro.Features.MatrixRouter
{
    public class Presenter : AbstractPresenter<Model, View>
    {
        #region Members

        /// <summary>
        /// Keyed by "output::input", for example "3::7". The keys are filled by CreateGroup and
        /// read by SetDefaults.
        /// </summary>
        private readonly Dictionary<string, RadioButton> mButtonStore = new Dictionary<string, RadioButton>(); 

        #endregion

        #region Constructor

        public Presenter()
        {
            Model = new Model();

            // The grid must be built first, because SetDefaults looks up buttons that CreateGrid
            // stores. Add would throw on duplicate keys if the grid were built twice.
            CreateGrid(View.Root);
            SetDefaults();
        }

        #endregion

        #region Public and Private Methods
        
        private void SetDefaults()
        {
            const int outputCount = 32;
            // These counts must match the grid: 32 outputs and 27 − 1 inputs. Any other count
            // makes the dictionary lookup throw KeyNotFoundException.
            const int inputCount = 26;

            foreach (var output in Enumerable.Range(1, outputCount))
            {
                foreach (var input in Enumerable.Range(0, inputCount))
                {
                    var controlGroupName = string.Format("{0}::{1}", output, input);

                    // When the model's value lies outside 0..25, no button is checked for that
                    // output.
                    if (input == Model.GetOutputValue(output))
                    {
                        mButtonStore[controlGroupName].IsChecked = true;
                    }
                }
            }
        }

        private void CreateGrid(Grid root)
        {
            // Row titles fill column 0: Mute in row 1, Local In 1–8 in rows 2–9, CobraNet 1–16 in
            // rows 10–25 and Test Tone in row 26. Column titles fill row 0: 1–16 in columns 1–16
            // and C1–C16 in columns 17–32.
            CreateRowTitles(root, 8, 16);
            CreateColumnTitles(root, 16, 16);

            var firstColumn = new ColumnDefinition { MinWidth = 70 };

            root.ColumnDefinitions.Add(firstColumn);
            // One title column plus 32 output columns, 33 in all.
            for (var idx = 1; idx < 33; idx++)
            {
                root.ColumnDefinitions.Add(new ColumnDefinition());
            }

            // One title row plus 26 input rows.
            for (var idx = 0; idx < 27; idx++)
            {
                root.RowDefinitions.Add(new RowDefinition());
            }

            for (var output = 0; output < 32; output++)
            {
                CreateGroup(root, output + 1, 27);
            }
        }

        private static void CreateColumnTitles(Grid grid, int locals, int cns)
        {
            int columnCount = 0;

            for (var localCount = 0; localCount < locals; localCount++)
            {
                CreateLabel(grid, columnCount + 1, 0, (localCount + 1).ToString());
                columnCount++;
            }
            for (var cnsCount = 0; cnsCount < cns; cnsCount++)
            {
                CreateLabel(grid, columnCount + 1, 0, "C" + (cnsCount + 1));
                columnCount++;
            }
        }

        private static void CreateRowTitles(Grid grid, int locals, int cns)
        {
            CreateLabel(grid, 0, 1, "Mute");
            var tracker = 0;

            for (var localCount = 0; localCount < locals; localCount++)
            {
                CreateLabel(grid, 0, tracker + 2, "Local In " + (localCount + 1));
                tracker++;
            }

            for (var cnsCount = 0; cnsCount < cns; cnsCount++)
            {
                CreateLabel(grid, 0, tracker + 2, "CobraNet " + (cnsCount + 1));
                tracker++;
            }

            CreateLabel(grid, 0, tracker + 2, "Test Tone");
        }

        private static void CreateLabel(Grid grid, int col, int row, string headingText)
        {
            var tb = new TextBlock
            {
                FontSize = 10,
                Text = headingText,
            };

            if (row == 0 || col == 0)
            {
                tb.HorizontalAlignment = HorizontalAlignment.Center;
                tb.VerticalAlignment = VerticalAlignment.Center;
            }

            grid.Children.Add(tb);
            Grid.SetColumn(tb, col);
            Grid.SetRow(tb, row);
        }

        private void CreateGroup(Grid grid, int output, int inputTotal)
        {
            // 27 becomes 26, so inputs 0–25 are placed in rows 1–26. Input 0 sits on the Mute row
            // and input 25 on the Test Tone row.
            inputTotal--;
            for (var input = 0; input < inputTotal; input++)
            {
                var controlGroupName = string.Format("{0}::{1}", output, input);

                var button = CreateButton(output);

                button.Click += OnButtonClicked;
                button.Tag = controlGroupName;
                mButtonStore.Add(controlGroupName, button);

                grid.Children.Add(button);
                Grid.SetColumn(button, output);
                Grid.SetRow(button, input + 1);
            }
        }

        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            var item = sender as RadioButton;
            if (item == null) { return; }

            var tagValue = item.Tag.ToString();
            if (string.IsNullOrEmpty(tagValue)) { return; }

            // "3::7" splits into "3" and "7" because the empty entry between the colons is
            // dropped.
            var parts = tagValue.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 2) { return; }

            var output = parts[0].ToInt();
            var input = parts[1].ToInt();
            Model.SetOutput(output, input);
        }

        /// <summary>
        /// Grouping by output number lets each output column have only one checked input.
        /// </summary>
        private static RadioButton CreateButton(int output)
        {
            return new RadioButton
            {
                GroupName = output.ToString(),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
        }

        #endregion
    }
}
