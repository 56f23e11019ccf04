/*
 * Writes coverage plan data to .xlsx files with NPOI, and reads such a file back into dictionaries
 * keyed by header text. Both export methods take column order and header text from the DTO's
 * public properties by reflection, then pass them to CreateHeaderRow and CreateDataRows, which
 * write every value as a string. The services export adds a hidden ServiceId column. Its VLOOKUP
 * formulas search a protected Services sheet, and conditional formatting marks the name cell when
 * a lookup errors. The parser reads only the first sheet and uses row 0 as keys; formula cells
 * return their cached results, so a failed lookup comes back as Excel's error text.
 */
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.Streaming;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Localization;
using gardenor.lims.adminpanel.Enums;
using gardenor.lims.adminpanel.Service;
using Volo.Abp;

namespace gardenor.lims.adminpanel.CoveragePlan
{
    public static class CoveragePlanExcelHelper
    {

        /// <summary>
        /// Builds two sheets: the plan rows with a formula column, and the services table that the
        /// formulas search. Sheet2 must have the name 'Services' because every formula refers to it
        /// by that name.
        /// </summary>
        public static void ExportCoveragePlanListServicesToExcel(
              this IReadOnlyList<CoveragePlanExcelDto> coveragePlanData,
              List<ExportServiceToExcelDto> services,
              IStringLocalizer localizer,
              string filePath)
        {
            using var memoryStream = new MemoryStream();
            var propertiesInfo = typeof(CoveragePlanExcelDto).GetProperties().ToArray();
            var exportServiceProps = typeof(ExportServiceToExcelDto).GetProperties().ToArray();

            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                using (IWorkbook workbook = new XSSFWorkbook())
                {
                    // Adds one for the header row so the lookup range reaches the last service.
                    // For example, 10 services give range A1:B11.
                    var totalServicesRows = services.Count + 1;
                    // create error style
                    ICellStyle errorStyle = workbook.CreateCellStyle();
                    IFont font = workbook.CreateFont();
                    font.Color = IndexedColors.Red.Index;
                    errorStyle.SetFont(font);
                    // Create the first sheet
                    ISheet sheet1 = workbook.CreateSheet("Coverage Plan Services");
                    CreateHeaderRow(propertiesInfo, localizer, sheet1, true);
                    // Freezes the header row, so row 0 stays visible while scrolling.
                    sheet1.CreateFreezePane(0, 1, 0, 1);
                    CreateDataRows(coveragePlanData, propertiesInfo, sheet1, true, totalServicesRows, errorStyle);
                    // Hides the ServiceId column, which sits just past the last property column.
                    sheet1.SetColumnHidden(propertiesInfo.Length, true);

                    // Create the second sheet
                    ISheet sheet2 = workbook.CreateSheet("Services");
                    // Protects the lookup sheet so its cells cannot be edited in Excel.
                    sheet2.ProtectSheet("test");
                    CreateHeaderRow(exportServiceProps, localizer, sheet2);
                    sheet2.CreateFreezePane(0, 1, 0, 1);
                    CreateDataRows(services, exportServiceProps, sheet2);

                    // Rows after the data rows get the same formula, so entries typed there in
                    // Excel are also looked up. With 5 data rows, LastRowNum is 5 and rows 6 to 10
                    // are prepared. With no data, LastRowNum is 0 and the loop does not run.
                    var fromRowNum = sheet1.LastRowNum + 1;
                    var toRowNum = sheet1.LastRowNum * 2;

                    // The position of ServiceName in the property list gives the column that the
                    // error formatting marks. It is -1 if there is no such property.
                    var index = Array.FindIndex(propertiesInfo, p => p.Name == nameof(CoveragePlanExcelDto.ServiceName));
                    for (var i = fromRowNum; i <= toRowNum; i++)
                    {
                        IRow row1 = sheet1.CreateRow(i);
                        var cell = row1.CreateCell(propertiesInfo.Length);
                        // NPOI row indexes start at 0 and A1 references start at 1, so row index i
                        // is Excel row i+1. TEXT(..., "@") returns the found id as text.
                        cell.SetCellFormula($"TEXT(VLOOKUP(D{i + 1},'Services'!A1:B{totalServicesRows},2,0), \"@\")"); // Add formula to the new cell
                        // Apply conditional formatting to highlight errors
                        ApplyErrorConditionalFormattingToColumnServiceName(sheet1, i, index, propertiesInfo.Length, errorStyle);
                    }
                    workbook.Write(stream);
                }
            }
        }
        /// <summary>
        /// Splits the rows by Type into three sheets with identical headers. Rows whose Type is
        /// none of the three listed values are not written.
        /// </summary>
        public static void ExportCoveragePlanToExcel(this IEnumerable<CoveragePlanExcelWithPriceListsDto> data, IStringLocalizer localizer, string filePath)
        {
            using (var workbook = new XSSFWorkbook())
            {
                // Create sheets
                var sheet1 = workbook.CreateSheet("Parent Price List");
                var sheet2 = workbook.CreateSheet("Complementary Price List");
                var sheet3 = workbook.CreateSheet("Last Complementary Price List");
                // Add header rows to each sheet
                var properties = typeof(CoveragePlanExcelWithPriceListsDto).GetProperties().Where(p => p.Name != nameof(CoveragePlanExcelWithPriceListsDto.Type)).ToArray();
                CreateHeaderRow(properties, localizer, sheet1);
                CreateHeaderRow(properties, localizer, sheet2);
                CreateHeaderRow(properties, localizer, sheet3);

                CreateDataRows(data.Where(x => x.Type == CoveragePlanMainPriceListTypeEnum.ParentPriceList).ToList(), properties, sheet1);
                CreateDataRows(data.Where(x => x.Type == CoveragePlanMainPriceListTypeEnum.ComplementaryPriceList).ToList(), properties, sheet2);
                CreateDataRows(data.Where(x => x.Type == CoveragePlanMainPriceListTypeEnum.LastComplementaryPriceList).ToList(), properties, sheet3);

                // Save the workbook to the specified file path
                using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(fileStream);
                }
            }
        }

        /// <summary>
        /// Writes the localized property names across row 0. The parser later uses these texts as
        /// dictionary keys. When withServiceId is set, a ServiceId title goes in the extra column
        /// at properties.Length.
        /// </summary>
        private static void CreateHeaderRow(PropertyInfo[] properties, IStringLocalizer localizer, ISheet sheet, bool withServiceId = false)
        {
            IRow headerRow = sheet.CreateRow(0);
            // Loop through properties and set value
            for (var i = 0; i < properties.Length; i++)
            {
                ICell titleCell = headerRow.CreateCell(i);
                titleCell.SetCellValue(localizer[properties[i].Name]);
            }
            if (withServiceId)
            {
                ICell titleCell2 = headerRow.CreateCell(properties.Length);
                titleCell2.SetCellValue(localizer["ServiceId"]);
            }
        }
        /// <summary>
        /// Writes one row per item starting at row 1, below the header. Item j-1 goes to row j.
        /// </summary>
        private static void CreateDataRows<T>(
            IReadOnlyList<T> data,
           PropertyInfo[] properties,
           ISheet sheet,
           bool withServiceId = false,
            int totalServicesRows = 0,
            ICellStyle errorStyle = null)
        {
            // The index is searched by CoveragePlanExcelDto's ServiceName name whatever T is. It
            // is used only when withServiceId is set.
            var index = Array.FindIndex(properties, p => p.Name == nameof(CoveragePlanExcelDto.ServiceName));
            for (var j = 1; j <= data.Count(); j++)
            {
                IRow dataRow = sheet.CreateRow(j);
                CreateDataCells(data, properties, j-1, dataRow);

                if (withServiceId)
                {
                    var cell = dataRow.CreateCell(properties.Length);
                    // Row j's formula looks up the value of column D in Excel row j+1 in the first
                    // column of the Services range.
                    cell.SetCellFormula($"TEXT(VLOOKUP(D{j + 1},'Services'!A1:B{totalServicesRows},2,0), \"@\")"); // Add formula to the new cell
                    // Apply conditional formatting to highlight errors
                    ApplyErrorConditionalFormattingToColumnServiceName(sheet, j, index, properties.Length, errorStyle);
                }
            }
        }

        /// <summary>
        /// Fills one cell per property in property order. Every cell is set as a string, so numbers
        /// and dates become text.
        /// </summary>
        private static void CreateDataCells<T>(
          IReadOnlyList<T> data,
         PropertyInfo[] properties,
         int rowIndex,
         IRow row)
        {
            for (var col = 0; col < properties.Length; col++)
            {
                var cell = row.CreateCell(col);
                var property = properties[col];
                // Set value to each cell in data row
                var value = property.GetValue(data[rowIndex]);
                string strValue;
                // Only sequences of reference types match here. For example, a List<string> of "A"
                // and "B" becomes "A, B". A string is IEnumerable<char>, not IEnumerable<object>,
                // so it falls to ToString.
                if(value is IEnumerable<object> items)
                {
                    strValue = string.Join(", ", items);
                }
                else 
                {
                    // A null property value gives an empty cell text.
                    strValue = value?.ToString() ?? "";
                }
                cell.SetCellValue(strValue);
            }
        }

        /// <summary>
        /// The rule tests the ServiceId cell, but the formatting is applied to the ServiceName cell
        /// of the same row. So a failed VLOOKUP shows a fill and red borders on the name the user
        /// typed.
        /// </summary>
        private static void ApplyErrorConditionalFormattingToColumnServiceName(ISheet sheet, int rowIndex, int serviceNameColIndex, int serviceIdColIndex, ICellStyle errorStyle)
        {
            var sheetCF = sheet.SheetConditionalFormatting;
            // The reference is relative and has no sheet name. For example, row 1, column 5 gives
            // ISERROR(F2).
            string formula = "ISERROR(" + GetCellReference(rowIndex, serviceIdColIndex) + ")";
            var rule = sheetCF.CreateConditionalFormattingRule(formula);
            var fillFormat = rule.CreatePatternFormatting();
            var fillColor = new XSSFColor(new byte[] { 255, 189, 192});
            fillFormat.FillBackgroundColorColor = fillColor;
            fillFormat.FillPattern = FillPattern.SolidForeground;

            // Optional: Adjust border formatting if needed
            var borderFormat = rule.CreateBorderFormatting();
            borderFormat.BorderBottom = BorderStyle.Thin;
            borderFormat.BorderLeft = BorderStyle.Thin;
            borderFormat.BorderRight = BorderStyle.Thin;
            borderFormat.BorderTop = BorderStyle.Thin;
            borderFormat.BottomBorderColor = IndexedColors.Red.Index;
            borderFormat.LeftBorderColor = IndexedColors.Red.Index;
            borderFormat.RightBorderColor = IndexedColors.Red.Index;
            borderFormat.TopBorderColor = IndexedColors.Red.Index;

            // The region covers a single cell, so each call adds its own rule to the sheet.
            var cellRangeAddress = new CellRangeAddress(rowIndex, rowIndex, serviceNameColIndex, serviceNameColIndex);
            var regions = new CellRangeAddress[] { cellRangeAddress };
            sheetCF.AddConditionalFormatting(regions, rule);
        }

        /// <summary>
        /// Turns zero-based row and column indexes into A1 text. For example, (0, 0) gives "A1".
        /// </summary>
        private static string GetCellReference(int rowIndex, int colIndex)
        {
            return new CellReference(rowIndex, colIndex).FormatAsString();
        }
        /// <summary>
        /// Each data row becomes a dictionary from header text to cell value. If two headers have
        /// the same text, the later column overwrites the earlier one. A missing header cell gives
        /// the key "".
        /// </summary>
        public static List<Dictionary<string, object>> ParseCoveragePlanXlsxFile(this Stream fileStream, IStringLocalizer localizer, bool withServiceId = false)
        {
            
            var workbook = new XSSFWorkbook(fileStream);
            // More than two sheets is rejected before anything is read.
            if(workbook.NumberOfSheets > 2)
            {

                throw new UserFriendlyException(localizer["ErrorCode:Adminpanel:424"]);
            }
            var sheet = workbook.GetSheetAt(0);
            int headerRowIndex = 0;  // Index of the header row
            int firstDataRowIndex = 1; // Index of the first row that contains data (after header)
            IRow headerRow = sheet.GetRow(headerRowIndex); // Get the header row
            // A sheet without a header row has no data; the caller's checks report what is missing.
            if (headerRow == null) return new List<Dictionary<string, object>>();

            // LastCellNum is one past the last header cell index. So the loop below covers every
            // header column, and headerColCount - 1 is the last one.
            var headerColCount = headerRow.LastCellNum; // Number of columns in the header row
            int endRow = sheet.LastRowNum;  // Index of the last row with data

            List<Dictionary<string, object>> allRowsData = new List<Dictionary<string, object>>();
            // This changes only the in-memory workbook and does not affect which values are read.
            sheet.SetColumnHidden(headerColCount - 1, false);
            for (int rowIndex = firstDataRowIndex; rowIndex <= endRow; rowIndex++)
            {
                IRow row = sheet.GetRow(rowIndex);
                // Rows that were never created are skipped. Rows that exist but are blank still
                // give an entry with "" values.
                if (row == null) continue;  // Skip empty rows

                Dictionary<string, object> rowData = new Dictionary<string, object>();
                for (int colIndex = 0; colIndex < headerColCount; colIndex++)
                {
                    ICell cell = row.GetCell(colIndex);
                    // An absent cell, or a type with no mapping, is stored as "".
                    var value = GetCellValue(cell, workbook) ?? ""; // Get the value, handle different cell types
                    var fieldName = GetHeaderCellValue(headerRow.GetCell(colIndex)) ?? "";
                    rowData[fieldName] = value; // Use the header name as the key
                }

                allRowsData.Add(rowData);  // Add the row to the list of rows
            }
            return allRowsData;
        }

        /// <summary>
        /// A formula header gives its formula text, not its result.
        /// </summary>
        private static string GetHeaderCellValue(ICell cell)
        {
            if (cell == null) return null;

            return cell.CellType switch
            {
                CellType.String => cell.StringCellValue,
                CellType.Numeric => cell.NumericCellValue.ToString(),
                CellType.Boolean => cell.BooleanCellValue.ToString(),
                CellType.Formula => cell.CellFormula,
                _ => null
            };
        }

        private static object GetCellValue(ICell cell, IWorkbook workbook)
        {
            if (cell == null) return null;

            switch (cell.CellType)
            {
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    // A numeric cell with a date format is returned as a DateTime, and any other
                    // numeric cell as a double.
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        return cell.DateCellValue;
                    }
                    return cell.NumericCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Formula:
                    // The cached result saved with the file is read; nothing is recalculated. A
                    // ServiceId formula is therefore only as current as the last save in Excel.
                    return GetCellValue(cell, cell.CachedFormulaResultType, workbook);
                default:
                    return null;
            }
        }
        private static object GetCellValue(ICell cell, CellType resultType, IWorkbook workbook)
        {
            // Evaluate based on the result type
            switch (resultType)
            {
                case CellType.String:
                    return cell.StringCellValue;
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                    {
                        return cell.DateCellValue;
                    }
                    return cell.NumericCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Error:
                    IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
                    // A formula whose cached result is an error returns the error's display text,
                    // such as "#N/A" from a VLOOKUP miss. It does not return null.
                    return FormulaError.ForInt(cell.ErrorCellValue).String;
                default:
                    return null;
            }
        }
    }
}
