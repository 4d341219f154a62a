namespace ZentaDex.Common
{
    public static class VCMConst
    {
        /// <summary>
        /// VGLUpdateCheckResult values beyond VigilFileUtil.EnumVGLUpdateCheckResult.
        /// </summary>
        public enum EnumVGLCheckVersion
        {
            VGLVersionCheckCorrupted = 7,
        }
    }
}
