using UnityEngine;

namespace taurus.unity
{
	/// <summary>
	/// 统计完成后存放的实体
	/// </summary>
	public class AssetEntity
	{
		/// <summary>
		/// AssetBundle的相对路径
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// 所在资源包的路径
		/// </summary>
		public string PackPath { get; set; }

		/// <summary>
		/// CacheBundle中存储的AssetBundle对象
		/// </summary>
		public UnityEngine.Object Obj { get; set; }

		/// <summary>
		/// 获取或设置加载组名
		/// </summary>
		public string GroupName { get; set; }
	}
}
