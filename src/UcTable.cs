/*
 * Builds a read-only WPF grid table from a list of column titles and a sequence of objects.
 * CreateDynamicTable adds a 50-pixel header row plus one 40-pixel row per item. AddHeaderRow then
 * fills row 0, and AddDataRow fills row i for the i-th item, putting each public property of that
 * item, in the order reflection returns them, into its own cell. The grid is wrapped in a
 * transparent border with rounded corners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Reflection;

namespace BraroVel
{
    public class UcTableTitle
    {
        public string Name { get; set; }
        public double Width { get; set; }

        public UcTableTitle(string name, double width)
        {
            Name = name;
            Width = width;
        }
    }

    public class UcTable
    {
        /// <summary>
        /// features is enumerated twice, once to add rows and once to fill them, so it must yield
        /// the same items both times.
        /// </summary>
        public FrameworkElement CreateDynamicTable<T>(IEnumerable<T> features, List<UcTableTitle> titles,
            double width)
        {
            // No titles means no columns, so an empty Border is returned in place of a grid.
            if (titles == null || titles.Count == 0) return new Border();

            Grid parentGrid = new Grid();

            parentGrid.RowDefinitions.Add(new RowDefinition()
            {
                MinHeight = 50,
                MaxHeight = 50
            });

            foreach (var item in features)
            {
                parentGrid.RowDefinitions.Add(new RowDefinition()
                {
                    MinHeight = 40,
                    MaxHeight = 40
                });
            }

            AddHeaderRow(parentGrid, titles);

            // Starts at 1 because row 0 holds the header, so the first item goes to row 1.
            int i = 0;
            foreach (var item in features)
            {
                i++;
                AddDataRow(parentGrid, item, titles.Count, i);
            }

            return new Border()
            {
                CornerRadius = new CornerRadius(5),
                Child = parentGrid,
                Background = new SolidColorBrush(Colors.Transparent),
            };
        }

        private void AddHeaderRow(Grid parentGrid, List<UcTableTitle> titles)
        {
            Border rowBorder = new Border()
            {
                Background = new SolidColorBrush(Color.FromRgb(124, 58, 237)) { Opacity = 0.5 },
                CornerRadius = new CornerRadius(5, 5, 0, 0),
            };

            Grid headerGrid = new Grid();

            foreach (var item in titles)
            {
                // Default star-sized columns split the width equally, like the equal columns
                // AddDataRow creates, so header and data cells line up.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            for (int i = 0; i < titles.Count; i++)
            {
                AddHeaderText(headerGrid, titles[i].Name, i);
            }

            rowBorder.Child = headerGrid;
            Grid.SetRow(rowBorder, 0);
            parentGrid.Children.Add(rowBorder);
        }

        private void AddHeaderText(Grid headerGrid, string text, int column)
        {
            TextBlock name = new TextBlock()
            {
                Text = text,
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            Grid.SetColumn(name, column);
            headerGrid.Children.Add(name);
        }

        private void AddDataRow<T>(Grid parent, T feature, int celCount, int rowIndex)
        {
            // Even rows are white and odd rows a pale tint, so row 1 is tinted and row 2 white.
            Border rowBorder = new Border()
            {
                Background = (SolidColorBrush)new BrushConverter().ConvertFrom(rowIndex % 2 == 0 ? "#FFFFFF" : "#f6f1f8"),
                Height = 50,
            };

            Grid dataGrid = new Grid();
            for (int i = 0; i < celCount; i++)
            {
                dataGrid.ColumnDefinitions.Add(new ColumnDefinition());
            }

            // Uses the runtime type, so an object of a derived type also shows the properties that
            // type adds.
            var t = feature.GetType();

            PropertyInfo[] type_property = t.GetProperties();

            int j = 0;
            // Property j goes to column j; a null value leaves its cell empty through the
            // null-conditional ToString.
            foreach (PropertyInfo _propert in type_property)
            {
                var val = _propert.GetValue(feature);

                TextBlock n1 = new TextBlock()
                {
                    FontSize = 12,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                };

                n1.Text = val?.ToString();
                Grid.SetColumn(n1, j);
                dataGrid.Children.Add(n1);
                j++;
            }

            rowBorder.Child = dataGrid;
            Grid.SetRow(rowBorder, rowIndex);
            parent.Children.Add(rowBorder);
        }
    }

}
