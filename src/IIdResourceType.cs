/*
 * Shared base for the resource interfaces. It exposes a read-only id whose type TId each interface
 * chooses.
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

public interface IIdResourceType<TId>
{
	TId id { get; }
}
