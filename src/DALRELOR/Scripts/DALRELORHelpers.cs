/*
 * Declares two enums that classify a graphics processor by vendor and by architecture.
 */
using UnityEngine;

public enum GPUVendor
{
	Imagination,
	Apple,
	Qualcomm,
	ARM,
	Nvidia,
	Intel,
	Broadcom,
	Vivante,
	AMD,
	Other
}

public enum GPUArchitecture
{
	PowerVR,
	Adreno,
	Mali,
	Tegra,
	Atom,
	VideoCore,
	Other
}
