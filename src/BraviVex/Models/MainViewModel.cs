/*
 * Holds the state and commands for a window that loads measurement results from a Firebird project
 * database into two observable collections and exports the collection for the selected tab to an
 * Excel workbook. CmdActLoad asks for a .fdb file, clears both collections and calls
 * LoadAndShowProject. LoadAndShowProject gets lists from LoadProject, which opens an embedded
 * connection and drains the LoadInkData and LoadVistData iterators inside one transaction.
 * CmdActSave asks for an .xlsx path and picks ExportInkToExcel or ExportVistToExcel by
 * SelectedTabIndex; both build a sheet with ClosedXML and report success as a bool. Unit changes
 * are pushed to the InkData items already in the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using ClosedXML.Excel;
using FirebirdSql.Data.FirebirdClient;
using IpFuncExtensions;
using Microsoft.Win32;

namespace BraviVex.Models
{
    /// <summary>
    /// Every property setter compares first and raises PropertyChanged only when the value really
    /// changes.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int _unit;
        private RelayCommand _cmdLoad;
        private RelayCommand _cmdSave;
        private int _selectedTabIndex;

        /// <summary>
        /// Filled by LoadAndShowProject and read by the ИНК export; CmdActLoad clears it before
        /// each load.
        /// </summary>
        public ObservableCollection<InkData> InkData { get; } = new ObservableCollection<InkData>();

        public ObservableCollection<VistData> VistData { get; } = new ObservableCollection<VistData>();

        /// <summary>
        /// The commands are wired to the private handlers here; nothing is loaded until CmdLoad
        /// runs or LoadAndShowProject is called.
        /// </summary>
        public MainViewModel()
        {
            CmdLoad = new RelayCommand(CmdActLoad);
            CmdSave = new RelayCommand(CmdActSave);
        }

        public RelayCommand CmdLoad
        {
            get { return _cmdLoad; }
            set
            {
                if (Equals(_cmdLoad, value)) return;
                _cmdLoad = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CmdLoad)));
            }
        }

        public RelayCommand CmdSave
        {
            get { return _cmdSave; }
            set
            {
                if (Equals(_cmdSave, value)) return;
                _cmdSave = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(CmdSave)));
            }
        }

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                if (_selectedTabIndex == value) return;
                _selectedTabIndex = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(SelectedTabIndex)));
            }
        }

        /// <summary>
        /// Selector by index: 0 maps to UnitType.MPa and 1 to UnitType.KgS.
        /// </summary>
        public int Unit
        {
            get { return _unit; }
            set
            {
                if (_unit == value) return;
                _unit = value;
                RaisePropertyChanged(new PropertyChangedEventArgs(nameof(Unit)));

                UnitType enumUnit;
                switch (_unit)
                {
                    case 0:
                        enumUnit = UnitType.MPa;
                        break;
                    case 1:
                        enumUnit = UnitType.KgS;
                        break;
                    // Any other value throws here, but only after _unit was stored and
                    // PropertyChanged raised, so Unit = 2 leaves Unit reading 2 while no item
                    // changes.
                    default: throw new Exception();
                }
                // Only items in InkData at this moment receive the unit; items added later are not
                // touched by this setter.
                InkData.ForEach(e => e.Unit = enumUnit);
            }
        }

        private void CmdActLoad(object obj)
        {
            var openFileDialog = new OpenFileDialog { Filter = "Файлы проектов|*.fdb" };
            // ShowDialog returns bool?; a cancelled or closed dialog gives false or null, and the
            // current data stays as it is.
            if (openFileDialog.ShowDialog() != true)
                return;

            // Both collections are cleared before loading, so a failed load leaves them empty or
            // holding only the rows LoadProject managed to read.
            InkData.Clear();
            VistData.Clear();

            LoadAndShowProject(openFileDialog.FileName);
        }

        /// <summary>
        /// This method doesn't clear the collections, so a second call adds to the rows from the
        /// first unless the caller clears them, as CmdActLoad does.
        /// </summary>
        public void LoadAndShowProject(string fileName)
        {
            List<InkData> inkResult;
            List<VistData> vistResult;

            // LoadProject reports its caught errors with a message box and still returns lists,
            // possibly empty.
            LoadProject(fileName, out inkResult, out vistResult);

            InkData.AddRange(inkResult);
            VistData.AddRange(vistResult);
        }

        private void CmdActSave(object obj)
        {
            var saveFileDialog = new SaveFileDialog { Filter = "Электронные таблицы|*.xlsx" };
            if (saveFileDialog.ShowDialog() != true) return;

            bool operationResult;

            // Only the data set of the visible tab is exported: 0 is ИНК, 1 is ВИСТ; any other
            // index gives false, so nothing is written and no message appears.
            switch (SelectedTabIndex)
            {
                case 0: // ИНК
                    operationResult = ExportInkToExcel(saveFileDialog.FileName, InkData);
                    break;
                case 1: // ВИСТ
                    operationResult = ExportVistToExcel(saveFileDialog.FileName, VistData);
                    break;
                default: operationResult = false;
                    break;
            }

            // The export methods show their own failure message, so only success is announced
            // here.
            if (operationResult) { MessageBox.Show("Файл сохранен"); }
        }

        private static void LoadProject(string projectPath, out List<InkData> inkResult, out List<VistData> vistResult)
        {
            // fbclient.dll is looked up in the folder of the running executable, taken from the
            // first command-line argument; a null directory becomes an empty string, giving a
            // relative path.
            var curDir = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]) ?? "";
            // The embedded server type opens the .fdb file in-process through the client library,
            // logging in as SYSDBA.
            var firebirdSqlConnectionString = new FbConnectionStringBuilder
            {
                Database = projectPath,
                ServerType = FbServerType.Embedded,
                UserID = "SYSDBA",
                Password = "masterkey",
                ClientLibrary = Path.Combine(curDir, "fbclient.dll")
            };

            using (var fbConnection = new FbConnection(firebirdSqlConnectionString.ToString()))
            {
                // The out lists are created before the try so they are assigned on every path; a
                // failure after the INK read keeps the INK rows and returns no VIST rows.
                inkResult = new List<InkData>();
                vistResult = new List<VistData>();

                // Only FbException and DllNotFoundException are caught; any other exception, such
                // as a failed cast in the readers, leaves this method.
                try
                {
                    fbConnection.Open();
                    using (var transaction = fbConnection.BeginTransaction())
                    {
                        // LoadInkData and LoadVistData are lazy iterators; AddRange enumerates
                        // them fully here, which has to happen while the connection and
                        // transaction are still open.
                        inkResult.AddRange(LoadInkData(fbConnection, transaction));
                        vistResult.AddRange(LoadVistData(fbConnection, transaction));

                        // Nothing is written, so after both reads the transaction is rolled back
                        // rather than committed.
                        transaction.Rollback();
                        fbConnection.Close();
                    }
                }
                catch (FbException)
                {
                    // Every FbException raised while opening or reading gets this same message.
                    MessageBox.Show("Файл проекта используется другой программой", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                catch (DllNotFoundException)
                {
                    // Raised when fbclient.dll can't be loaded from the executable's folder.
                    MessageBox.Show(
                        "Исполняемый файл приложения должен располагаться в директории ИНК-ВИСТ-2.4 рядом с файлом elmeren24.exe",
                        "Ошибка",
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        /// <summary>
        /// The query runs on the first MoveNext, and the reader and command are disposed when
        /// enumeration ends, so the caller has to finish enumerating before the transaction ends.
        /// </summary>
        private static IEnumerable<InkData> LoadInkData(FbConnection fbConnection, FbTransaction transaction)
        {
            using (var selCmd = new FbCommand(
                "SELECT a.MSR_TIME, " +
                    "a.MSR_NUMBER, " +
                    "a.REINF_LENGTH, " +
                    "a.REINF_DIAMETER, " +
                    "a.PROJ_EFFORT, " +
                    "a.MSR_EFFORT, " +
                    "a.EFFORT_ERROR, " +
                    "a.DELTA_LENGTH, " +
                    "a.FREQUENCY, " +
                    "a.NOISE, " +
                    "a.COMMENT " +
                "FROM INK_RESULT_TABLE a;",
                fbConnection, transaction))
            {
                using (FbDataReader reader = selCmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // GetValues fills the array by column index, so the indexes below follow
                        // the SELECT order. Each cast unboxes and needs the exact type the
                        // provider returns, and a NULL (DBNull) in a cast column throws
                        // InvalidCastException; COMMENT uses as string, so NULL becomes null.
                        var cur = new object[reader.FieldCount];
                        reader.GetValues(cur);

                        // REINF_LENGTH is the stored integer divided by 100.0, so 250 becomes 2.5;
                        // the other numbers are copied without scaling.
                        yield return new InkData
                        {
                            MeasureTime = (DateTime)cur[0], // Дата, время
                            Num = (int)cur[1], // Номер
                            REINF_LENGTH = (int)cur[2] / 100.0, // Длина арматуры, м
                            REINF_DIAMETER = (int)cur[3], // Диаметр арматуры, мм
                            PROJ_EFFORT = (int)cur[4], // Заданная нагрузка, МПа
                            MSR_EFFORT = (int)cur[5], // Фактическая нагрузка, МПа
                            EFFORT_ERROR = (float)cur[6], // Ошибка напряжения, %
                            DELTA_LENGTH = (float)cur[7], // Изменение длины, см
                            FREQUENCY = (float)cur[8], // Частота
                            NOISE = (int)cur[9], // Помехи %
                            Comment = cur[10] as string // Комментарий
                        };
                    }
                    reader.Close();
                }
            }
        }

        private static IEnumerable<VistData> LoadVistData(FbConnection fbConnection, FbTransaction transaction)
        {
            using (var selCmd = new FbCommand(
                "SELECT a.MSR_TIME, " +
                    "a.MSR_NUMBER, " +
                    "a.MSR_MODE, " +
                    "a.FREQUENCY, " +
                    "a.NOISE, " +
                    "a.MSR_PARAM, " +
                    "a.COMMENT " +
                "FROM VIST_RESULT_TABLE a;",
                fbConnection, transaction))
            {
                using (FbDataReader reader = selCmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The same index and cast rules apply as in LoadInkData: a NULL MSR_MODE
                        // fails the (string) cast, while MSR_PARAM and COMMENT turn NULL into
                        // null. FREQUENCY is unboxed as float and widened to the double property.
                        var cur = new object[reader.FieldCount];
                        reader.GetValues(cur);

                        yield return new VistData
                        {
                            MeasureTime = (DateTime)cur[0], // Дата, время
                            Num = (int)cur[1], // Номер
                            Mode = (string)cur[2], // Режим
                            FREQUENCY = (float)cur[3], // Частота
                            NOISE = (int)cur[4], // Помехи %
                            MSR_PARAM = cur[5] as string, // Параметр
                            Comment = cur[6] as string // Комментарий
                        };
                    }
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// The sheet is built in memory with the title in A1, row 2 left empty, headers in row 3
        /// and one row per item from row 4, so the third item lands on row 6. Returns false only
        /// when SaveAs throws IOException, after showing a message.
        /// </summary>
        private static bool ExportInkToExcel(string destination, IEnumerable<InkData> source)
        {
            var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("ИНК");

            worksheet.SetCell(1, 1, "ИНК", true);

            worksheet.SetBorderCell(3, 1, "№");
            worksheet.SetBorderCell(3, 2, "Дата, время");
            worksheet.SetBorderCell(3, 3, "L, м");
            worksheet.SetBorderCell(3, 4, "d, мм");
            worksheet.SetBorderCell(3, 5, "G0, МПа");
            worksheet.SetBorderCell(3, 6, "G, МПа");
            worksheet.SetBorderCell(3, 7, "e, %");
            worksheet.SetBorderCell(3, 8, "dL, см");
            worksheet.SetBorderCell(3, 9, "f, Гц");
            worksheet.SetBorderCell(3, 10, "П, %");
            worksheet.SetBorderCell(3, 11, "Комментарий");

            int i = 4;
            foreach (var data in source)
            {
                worksheet.SetBorderCell(i, 1, data.Num);
                // The trailing strings are format patterns for the cell; '#0.00' keeps two
                // decimals and '0' keeps none.
                worksheet.SetBorderCell(i, 2, data.MeasureTime, "dd.MM.yyyy HH:mm:ss");
                worksheet.SetBorderCell(i, 3, data.REINF_LENGTH, "#0.00");
                worksheet.SetBorderCell(i, 4, data.REINF_DIAMETER);
                worksheet.SetBorderCell(i, 5, data.PROJ_EFFORT);
                worksheet.SetBorderCell(i, 6, data.MSR_EFFORT);
                worksheet.SetBorderCell(i, 7, data.EFFORT_ERROR, "0");
                worksheet.SetBorderCell(i, 8, data.DELTA_LENGTH, "0");
                worksheet.SetBorderCell(i, 9, data.FREQUENCY, "#0.00");
                worksheet.SetBorderCell(i, 10, data.NOISE);
                // Comment can be null when the database held NULL; the null-conditional Trim
                // passes null on instead of throwing.
                worksheet.SetBorderCell(i, 11, data.Comment?.Trim());

                i++;
            }

            // Autofit runs first, then column 2 is set to 20, so the width of the date column
            // doesn't depend on autofit.
            worksheet.Columns(1, 11).AdjustToContents();
            worksheet.Column(2).Width = 20;

            // Only IOException becomes a message and false; other exceptions from SaveAs propagate
            // to the command.
            try 
            { 
                workbook.SaveAs(destination); 
            }
            catch (IOException)
            {
                MessageBox.Show("Ошибка сохранения, возможно excel-файл заблокирован другой программой");
                return false;  
            }

            return true;
        }

        /// <summary>
        /// Uses the same layout and error handling as ExportInkToExcel, with seven columns.
        /// </summary>
        private static bool ExportVistToExcel(string destination, ObservableCollection<VistData> source)
        {
            var workbook = new XLWorkbook();
            var worksheet = workbook.Worksheets.Add("ВИСТ");

            worksheet.SetCell(1, 1, "ВИСТ", true);

            worksheet.SetBorderCell(3, 1, "№");
            worksheet.SetBorderCell(3, 2, "Дата, время");
            worksheet.SetBorderCell(3, 3, "Режим");
            worksheet.SetBorderCell(3, 4, "f, Гц");
            worksheet.SetBorderCell(3, 5, "П, %");
            worksheet.SetBorderCell(3, 6, "Параметр");
            worksheet.SetBorderCell(3, 7, "Комментарий");

            int i = 4;
            foreach (var data in source)
            {
                worksheet.SetBorderCell(i, 1, data.Num);
                worksheet.SetBorderCell(i, 2, data.MeasureTime, "dd.MM.yyyy HH:mm:ss");
                // Mode is trimmed without a null check, so an item with null Mode throws
                // NullReferenceException here; loaded items never have one, because the loader's
                // (string) cast fails on NULL first.
                worksheet.SetBorderCell(i, 3, data.Mode.Trim());
                worksheet.SetBorderCell(i, 4, data.FREQUENCY, "#0.00");
                worksheet.SetBorderCell(i, 5, data.NOISE);
                worksheet.SetBorderCell(i, 6, data.MSR_PARAM?.Trim());
                worksheet.SetBorderCell(i, 7, data.Comment?.Trim());

                i++;
            }

            worksheet.Columns(1, 7).AdjustToContents();
            worksheet.Column(2).Width = 20;

            try
            {
                workbook.SaveAs(destination);
            }
            catch (IOException)
            {
                MessageBox.Show("Ошибка сохранения, возможно excel-файл заблокирован другой программой");
                return false;
            }

            return true;
        }

        /// <summary>
        /// With no handlers attached, the null-conditional call does nothing.
        /// </summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
