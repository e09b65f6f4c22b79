using System.Collections.Generic;
using UnityEngine;

namespace taurus.unity
{
	/// <summary>
	/// 所需加载的资源包
	/// </summary>
	public class AssetPack
	{
		/// <summary>
		/// 获取或设置所需加载的包的列表
		/// </summary>
		public List<AssetConfig> AssetList {get; set;}

		/// <summary>
		/// 获取或设置已加载数目
		/// </summary>
		public int AlreadyNum {get; set;}
	}
}
