using System;
using System.Data;
using System.IO;

namespace GoogleFiMag
{
    /// <summary>
    /// Writes a CSV as XML, one CSVTable element per line under a CSVRoot element, with the header
    /// line giving the column names.
    /// </summary>
    class parseCsvToXml
    {
        private string _root = "CSVRoot";
        private string _node = "CSVTable";
        private char _separator = ',';

        public void convert(string pathSource, string pathDestination)
        {
            StreamReader _streamReader = null;
            string[] headers = null;
            string readingLine = "";

            // datable with a dataset in the constructor object
            DataSet _dataSet = null;
            DataTable _dataTable = null;

            try
            {
                // Set up the Data Set and Data
                _dataSet = new DataSet(_root);
                _dataTable = new DataTable(_node);

                // Set up the Stream Reader
                // reads the files as raw text
                _streamReader = new StreamReader(pathSource, true);

                // read the first line of the text being streamed.
                // this will be used to separate out the columns
                readingLine = _streamReader.ReadLine();

                // using the first line of the CSV file from above, create the columns
                // for this we split the first live up using the separator and add each
                // value as a datacolumn into the datatable 
                headers = readingLine.Split(_separator);
                // Duplicate header names make Columns.Add throw, which is reported as a parse
                // failure.
                foreach (string headerText in headers)
                {
                    _dataTable.Columns.Add(headerText);
                }

                // initilize the reading line from Test File 
                // this will keep skipping the first line and goes to next line of the Text File
                readingLine = _streamReader.ReadLine();

                // Keep looping as the reader reads each line and when 
                // we get to the end the line will be null as no more content in 
                // the stream. We then can loop no more and stop the reader. 
                while (readingLine != null)
                {
                    // using the seperator provided, split the line up
                    _dataTable.Rows.Add(readingLine.Split(_separator));
                    // A line with more fields than the header makes Rows.Add throw; a line with
                    // fewer leaves the remaining columns empty.
                    readingLine = _streamReader.ReadLine();
                }

                // add the new datatable into the dataset
                _dataSet.Tables.Add(_dataTable);

                // save the destination dataset as an XML 
                // file to the destination
                _dataSet.WriteXml(pathDestination);
            }
            catch (Exception e)
            {
                // Every failure, including a missing source file, comes out as this one exception
                // type with the cause inner.
                throw new Exception("Unable to Parse from Csv to XML", e);
            }
            finally
            {
                if (_streamReader != null)
                    _streamReader.Close();
                if (_dataSet != null)
                    _dataSet.Dispose();
                if (_dataTable != null)
                    _dataTable.Dispose();
            }
        }

    }
}
