/*
 * Imports from CSV data of type T and returns a bool result.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using WebAPI;
using PhysType;
using Object = UnityEngine.Object;
using UnityEngine.Video;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface ICSVImporter<T>
{
	bool ImportFromCSVData(T csv);
}
