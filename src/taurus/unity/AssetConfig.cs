using UnityEngine;

namespace taurus.unity
{
	/// <summary>
	/// 资源配置
	/// </summary>
	public class AssetConfig
	{
		/// <summary>
		/// 获取或设置资源名
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// 获取或设置资源路径
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// 获取或设置包名
		/// </summary>
		public string PackPath { get; set; }
	}
}
