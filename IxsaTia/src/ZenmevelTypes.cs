/*
 * Delegate signatures for processing XML rows, statistic sets and the full text of a single file.
 */
using IxsaTia;
using UnityEngine;

namespace IxsaTia
{
    #region delegates
	public delegate DelReturn XmlGeneralRowProcessor( ZenmevelXMLElement Root, ZenmevelXMLElement Data );
	/// <summary>
	/// Unlike the general processor, this takes a row plus a typed object of T, with no root
	/// element.
	/// </summary>
	public delegate DelReturn XmlDynamicTableImportRowProcessor<T>( ZenmevelXMLElement Data, T TypeDataObject );
    public delegate void ProcessStatisticSetDelegate( StatisticSet Stats );
    public delegate void SingleFileContentProcessor( string AllTextToProcess, string ErrorLogAppendedRowInfo );
    #endregion
}
