/*
 * Reads and writes Excel workbooks with NPOI. ExportListToExcel writes any list as reflected
 * property columns with localized headers, splitting the rows over sheets of 50,000.
 * ExportMainPriceListServicesToExcel builds a price list sheet whose hidden column D looks up each
 * service name on a protected Services sheet, and conditional formatting marks names with no
 * match. The two Parse methods read the first sheet of an .xlsx stream into one dictionary per
 * row, keyed by header text, through the shared cell-value helpers.
 */
using Microsoft.Extensions.Localization;
using NPOI.HSSF.UserModel;
using NPOI.SS.Formula.Eval;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using gardenor.lims.adminpanel.MainPriceListService;
using gardenor.lims.adminpanel.Service;

namespace gardenor.lims;

public static class CoveragePlanExcelHelper
{

    /// <summary>
    /// Properties are read once by reflection, so the column order follows GetProperties, and
    /// ignored names must match property names exactly.
    /// </summary>
    public static void ExportListToExcel<T>(this IReadOnlyList<T> data, IStringLocalizer localizer, string filePath, IEnumerable<string>? ignoredColumns = null)
    {
        ignoredColumns ??= Enumerable.Empty<string>();
        // Get properties of the DTO class excluding ignored columns
        var properties = typeof(T).GetProperties().Where(p => !ignoredColumns.Contains(p.Name)).ToArray();

        const int chunkSize = 50000; // Adjust as needed
        // Ceiling division: 120,000 rows give 2 full sheets plus 1 partial sheet, so 3, and an
        // empty list gives 0.
        int sheetCount =
            data.Count / chunkSize + (data.Count % chunkSize > 0 ? 1 : 0);

        using (var fileStream = new FileStream(filePath, FileMode.Create))
        {
            using (var workbook = new XSSFWorkbook())
            {
                // With no data the loop below does nothing, so this adds a header-only sheet and
                // the workbook still has one sheet.
                if (sheetCount == 0)
                {
                    var sheet1 = workbook.CreateSheet($"Sheet {1}");
                    CreateHeaderRow(properties, localizer, sheet1);
                }

                for (int sheetIndex = 0; sheetIndex < sheetCount; sheetIndex++)
                {
                    var sheet = workbook.CreateSheet($"Sheet {sheetIndex + 1}");
                    CreateHeaderRow(properties, localizer, sheet);

                    var start = sheetIndex * chunkSize;
                    // On the third of three sheets over 120,000 rows, start is 100,000 and end is
                    // 120,000, exclusive.
                    var end = Math.Min(start + chunkSize, data.Count);

                    CreateDataRows(data, properties, start, end, sheet, chunkSize);
                }

                workbook.Write(fileStream);
            }
        }
    }

    /// <summary>
    /// Row 0 of each sheet holds the headers, with each property name used as the localization key.
    /// </summary>
    private static void CreateHeaderRow(PropertyInfo[] properties, IStringLocalizer localizer, ISheet sheet)
    {
        var headerRow = sheet.CreateRow(0);
        for (int i = 0; i < properties.Length; i++)
        {
            var cell = headerRow.CreateCell(i);
            // Localize the cell value
            cell.SetCellValue(localizer[properties[i]
                .Name]);
        }
    }

    private static void CreateDataRows<T>(IReadOnlyList<T> data, PropertyInfo[] properties, int start, int end, ISheet sheet, int chunkSize)
    {
        for (int rowIndex = start; rowIndex < end; rowIndex++)
        {
            // Maps the global index into the sheet and leaves row 0 for headers, so index 50,000
            // lands on row 1 of the second sheet.
            var dataRow = sheet.CreateRow((rowIndex % chunkSize) + 1);
            CreateDataCells(data, properties, rowIndex, dataRow);
        }
    }

    private static void CreateDataCells<T>(IReadOnlyList<T> data, PropertyInfo[] properties, int rowIndex, IRow row)
    {
        for (int colIndex = 0; colIndex < properties.Length; colIndex++)
        {
            var cell = row.CreateCell(colIndex);
            var value = properties[colIndex].GetValue(data[rowIndex]);

            // Convert IEnumerable<object> to string
            var stringValue = value is IEnumerable<object> enumerable
                ? string.Join(", ", enumerable) : value?.ToString() ?? "";

            cell.SetCellValue(stringValue);
        }
    }


    /// <summary>
    /// Builds the whole workbook in memory and writes it to filePath only after every row and rule
    /// is in place.
    /// </summary>
    public static void ExportMainPriceListServicesToExcel(
        this IReadOnlyList<MainPriceListServiceDto> mainPriceListData,
        List<ExportServiceToExcelDto> services, string filePath, IStringLocalizer localizer)
    {
        using var workbook = new XSSFWorkbook();

        var mainPriceListSheet = workbook.CreateSheet(localizer["MainPriceListSheet"]);
        var servicesSheetName = "Services";
        var servicesSheet = workbook.CreateSheet(servicesSheetName);

        // Protection keeps the lookup table read-only in Excel, while the price list sheet stays
        // editable.
        servicesSheet.ProtectSheet("SHEET_PASSWORD_PLACEHOLDER");

        WriteServicesSheetHeaders(servicesSheet, localizer);
        WriteMainPriceListSheetHeaders(mainPriceListSheet, localizer);

        var mainPriceListSheetRowIndex = 1;
        var servicesSheetRowIndex = 1;

        // Services rows run from 2 to Count + 1 in Excel numbering, so 3 services give the range
        // A1:B4, header row included.
        var servicesLastRow = services.Count + 1;

        var serviceNames = services.Select(x => x.ServiceName).ToArray();

        var errorStyle = workbook.CreateCellStyle();

        var errorFont = workbook.CreateFont();

        errorFont.Color = IndexedColors.Red.Index;

        errorStyle.SetFont(errorFont);

        foreach (var item in mainPriceListData)
        {
            WriteMainPriceListDataRow(mainPriceListSheet, mainPriceListSheetRowIndex++, item, servicesLastRow, errorStyle);
        }

        // Column D holds the VLOOKUP that turns a service name into its id and is hidden from the
        // user; ParseMainPriceListXlsxFile unhides it when reading.
        mainPriceListSheet.SetColumnHidden(3, true);

        // With 3 data rows LastRowNum is 3, so rows 4 to 6 get formula-only rows and the lookup
        // and error highlighting reach empty rows below the data; with no data LastRowNum is 0 and
        // none are added.
        var errorCellRowIndex = mainPriceListSheet.LastRowNum * 2;

        foreach (var item in services)
        {
            WriteServiceDataRow(servicesSheet, servicesSheetRowIndex++, item);
        }

        for (int rowIndex = mainPriceListSheetRowIndex; rowIndex <= errorCellRowIndex; rowIndex++)
        {
            var dataRow = mainPriceListSheet.CreateRow(rowIndex);

            // Uses the same exact-match lookup as WriteMainPriceListDataRow, so a name typed into
            // one of these padding rows resolves in Excel.
            dataRow.CreateCell(3)
                .SetCellFormula($"VLOOKUP(B{rowIndex + 1},'Services'!A1:B{servicesLastRow},2,0)");

            ApplyErrorConditionalFormattingToColumnB(mainPriceListSheet, rowIndex, 1, 3, errorStyle);
        }

        using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
        {
            workbook.Write(fs);
        }
    }

    /// <summary>
    /// Header order must match the cells written by WriteMainPriceListDataRow, because the parser
    /// keys values by this localized header text.
    /// </summary>
    private static void WriteMainPriceListSheetHeaders(ISheet sheet, IStringLocalizer localizer)
    {
        var headerRow = sheet.CreateRow(0);
        headerRow.CreateCell(0).SetCellValue(localizer["MainPriceListName"]);
        headerRow.CreateCell(1).SetCellValue(localizer["ServiceName"]);
        headerRow.CreateCell(2).SetCellValue(localizer["ServicePrice"]);
        headerRow.CreateCell(3).SetCellValue(localizer["ServiceId"]);
    }

    private static void WriteServicesSheetHeaders(ISheet sheet, IStringLocalizer localizer)
    {
        var headerRow = sheet.CreateRow(0);
        headerRow.CreateCell(0).SetCellValue(localizer["ServiceName"]);
        headerRow.CreateCell(1).SetCellValue(localizer["ServiceId"]);
    }

    private static void WriteMainPriceListDataRow(ISheet sheet, int rowIndex, MainPriceListServiceDto item, int servicesLastRow, ICellStyle errorStyle)
    {
        var row = sheet.CreateRow(rowIndex);
        row.CreateCell(0).SetCellValue(item.MainPriceListName);
        row.CreateCell(1).SetCellValue(item.ServiceName);
        row.CreateCell(2).SetCellValue((double)item.ServicePrice);
        var vlookupCell = row.CreateCell(3);
        // For row index 1 and 3 services this is VLOOKUP(B2,'Services'!A1:B4,2,0), an exact match
        // on the name that returns the id from column B, or #N/A when the name is absent.
        vlookupCell.SetCellFormula($"VLOOKUP(B{rowIndex + 1},'Services'!A1:B{servicesLastRow},2,0)");

        ApplyErrorConditionalFormattingToColumnB(sheet, rowIndex, 1, 3, errorStyle);
    }

    private static void WriteServiceDataRow(ISheet sheet, int rowIndex, ExportServiceToExcelDto item)
    {
        var row = sheet.CreateRow(rowIndex);
        row.CreateCell(0).SetCellValue(item.ServiceName);
        row.CreateCell(1).SetCellValue(item.ServiceId.ToString());
    }

    private static void ApplyErrorConditionalFormattingToColumnB(ISheet sheet, int rowIndex, int colBIndex, int colDIndex, ICellStyle errorStyle)
    {
        ISheetConditionalFormatting sheetCF = sheet.SheetConditionalFormatting;

        // For row index 1 this gives ISERROR(D2): the lookup cell is tested, but the style lands
        // on the name in column B.
        string formula = "ISERROR(" + GetCellReference(rowIndex, colDIndex) + ")";

        IConditionalFormattingRule rule = sheetCF.CreateConditionalFormattingRule(formula);

        IPatternFormatting patternFormatting = rule.CreatePatternFormatting();

        // Byte [0] is the low byte on little-endian platforms, which gives a fill color of RGB
        // 255, 189, 192.
        var redBytes = BitConverter.GetBytes(255 & 0xFF);

        var greenBytes = BitConverter.GetBytes(189 & 0xFF);

        var blueBytes = BitConverter.GetBytes(192 & 0xFF);

        patternFormatting.FillBackgroundColorColor = new XSSFColor(new byte[] { redBytes[0], greenBytes[0], blueBytes[0] });
        patternFormatting.FillPattern = FillPattern.SolidForeground;

        IBorderFormatting borderFormatting = rule.CreateBorderFormatting();
        borderFormatting.BorderBottom = BorderStyle.Thin;
        borderFormatting.BorderLeft = BorderStyle.Thin;
        borderFormatting.BorderRight = BorderStyle.Thin;
        borderFormatting.BorderTop = BorderStyle.Thin;

        borderFormatting.BottomBorderColor = IndexedColors.Red.Index;
        borderFormatting.LeftBorderColor = IndexedColors.Red.Index;
        borderFormatting.RightBorderColor = IndexedColors.Red.Index;
        borderFormatting.TopBorderColor = IndexedColors.Red.Index;

        // The range covers one cell, so each row adds its own rule, one per data row and padding
        // row.
        CellRangeAddress[] regions = { new(rowIndex, rowIndex, colBIndex, colBIndex) };

        sheetCF.AddConditionalFormatting(regions, rule);
    }

    /// <summary>
    /// Formats a zero-based position as an A1-style reference, so row 1, column 3 gives D2.
    /// </summary>
    private static string GetCellReference(int rowIndex, int colIndex)
    {
        var cellReference = new CellReference(rowIndex, colIndex);

        return cellReference.FormatAsString();
    }

    /// <summary>
    /// Reads only the first sheet. Row 0 must be the header, and its LastCellNum sets how many
    /// columns each row reads.
    /// </summary>
    public static List<Dictionary<string, object>>? ParseXlsxFile(this Stream fileStream)
    {
        var workbook = new XSSFWorkbook(fileStream);
        var sheet = workbook.GetSheetAt(0);

        var headerRowIndex = 0;
        var dataStart = 1;

        var headerRow = sheet.GetRow(headerRowIndex);

        var columnCount = headerRow.LastCellNum;
        // LastRowNum is zero-based and inclusive, hence the <= in the loop, and a header-only
        // sheet yields an empty list.
        var rowCount = sheet.LastRowNum;

        var parsedData = new List<Dictionary<string, object>>();

        for (var rowIndex = dataStart; rowIndex <= rowCount; rowIndex++)
        {
            var row = sheet.GetRow(rowIndex);

            // Rows never written are null and are skipped, so blank lines in the middle produce no
            // empty dictionaries.
            if (row == null)
            {
                continue;
            }

            var dict = new Dictionary<string, object>();
            // LastCellNum is one past the last cell. Cells with equal or empty headers overwrite
            // each other, and the last one wins.
            for (var colIndex = 0; colIndex < columnCount; colIndex++)
            {
                var cell = row.GetCell(colIndex);
                // Missing or blank cells become empty strings, so every header key appears in each
                // row dictionary.
                var cellValue = GetCellValue(cell, workbook) ?? "";
                var headerValue = GetHeaderCellValue(headerRow.GetCell(colIndex)) ?? "";

                dict[headerValue] = cellValue;
            }

            parsedData.Add(dict);
        }

        return parsedData;
    }

    /// <summary>
    /// Parses the same way as ParseXlsxFile, except that hidden columns, such as the price list's
    /// service id column, are unhidden in the in-memory workbook as they are read.
    /// </summary>
    public static List<Dictionary<string, object>>? ParseMainPriceListXlsxFile(this Stream fileStream)
    {
        var workbook = new XSSFWorkbook(fileStream);

        var sheet = workbook.GetSheetAt(0);

        var headerRowIndex = 0;
        var dataStart = 1;

        var headerRow = sheet.GetRow(headerRowIndex);

        var columnCount = headerRow.LastCellNum;
        var rowCount = sheet.LastRowNum;

        var parsedData = new List<Dictionary<string, object>>();

        for (var rowIndex = dataStart; rowIndex <= rowCount; rowIndex++)
        {
            var row = sheet.GetRow(rowIndex);

            if (row == null)
            {
                continue;
            }

            var dict = new Dictionary<string, object>();

            for (var colIndex = 0; colIndex < columnCount; colIndex++)
            {
                if (sheet.IsColumnHidden(colIndex)) sheet.SetColumnHidden(colIndex, false);
                var cell = row.GetCell(colIndex);
                var cellValue = GetCellValue(cell, workbook) ?? "";
                var headerValue = GetHeaderCellValue(headerRow.GetCell(colIndex)) ?? "";

                dict[headerValue] = cellValue;
            }

            parsedData.Add(dict);
        }

        return parsedData;
    }

    /// <summary>
    /// Headers come back as text: numbers and booleans through ToString, formulas as their formula
    /// text rather than their result, and other types as null.
    /// </summary>
    private static string? GetHeaderCellValue(ICell? cell)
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

    /// <summary>
    /// Returns typed values: DateTime for date-formatted numbers, double for other numbers, bool,
    /// string, or the cached result for formulas. Blank and error cells give null.
    /// </summary>
    private static object? GetCellValue(ICell? cell, IWorkbook workbook)
    {
        if (cell == null) return null;
        switch (cell.CellType)
        {
            case CellType.String:
                return cell.StringCellValue;
            case CellType.Numeric:
                if (DateUtil.IsCellDateFormatted(cell))
                {
                    return cell.DateCellValue;
                }
                else
                {
                    return cell.NumericCellValue;
                }
            case CellType.Boolean:
                return cell.BooleanCellValue;
            case CellType.Formula:
                return GetCellValue(cell, cell.CachedFormulaResultType, workbook);
        }
        return null;
    }

    private static object? GetCellValue(ICell cell, CellType resultType, IWorkbook workbook)
    {
        switch (resultType)
        {
            case CellType.String:
                return cell.StringCellValue;
            case CellType.Numeric:
                if (DateUtil.IsCellDateFormatted(cell))
                {
                    return cell.DateCellValue;
                }
                else
                {
                    return cell.NumericCellValue;
                }
            case CellType.Boolean:
                return cell.BooleanCellValue;
            case CellType.Error:
                IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
                // A formula that evaluated to an error yields its Excel error text, such as #N/A
                // from a lookup with no match.
                return FormulaError.ForInt(cell.ErrorCellValue).String;
        }
        return null;
    }
}
