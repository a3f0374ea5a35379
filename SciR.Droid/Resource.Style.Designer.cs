#pragma warning disable 1591
namespace SciR.Droid {
    
    
    /// <summary>
    ///  Resource类, 自动生成,包含了里面定义的所有资源的索引
    /// </summary>
    public partial class Resource {
        
        public partial class Style {
            
            static Style() {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }
            
            private Style() {
            }
        }
    }
}
#pragma warning restore 1591
