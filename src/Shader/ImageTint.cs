/*
 * Exposes a compiled pixel shader as a ShaderEffect with one Color constant in register 0 and the
 * source image as sampler 0. The constructor loads the shader from an assembly resource and pushes
 * both starting values, since the change callback runs only on later changes.
 */
namespace FenreVo.Shader {
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Media.Effects;
    
    
    public class ImageTint : ShaderEffect {
        
        /// <summary>
        /// Defaults to opaque white; the Color reaches the shader as four floats.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(System.Windows.Media.Color), typeof(ImageTint), new System.Windows.UIPropertyMetadata(System.Windows.Media.Color.FromArgb(255, 255, 255, 255), PixelShaderConstantCallback(0)));
        
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(ImageTint), 0);
        
        public System.Windows.Media.Color Color {
            get {
                return ((System.Windows.Media.Color)(this.GetValue(ColorProperty)));
            }
            set {
                this.SetValue(ColorProperty, value);
            }
        }
        
        public System.Windows.Media.Brush Input {
            get {
                return ((System.Windows.Media.Brush)(this.GetValue(InputProperty)));
            }
            set {
                this.SetValue(InputProperty, value);
            }
        }
        
        public ImageTint() {
            PixelShader pixelShader = new PixelShader();
            // Resolves against the assembly this URI names, where the .ps file must be a resource.
            pixelShader.UriSource = new System.Uri("/OBVIRIO Launcher;component/Shader/Compiled/ImageTint.ps", UriKind.Relative);
            this.PixelShader = pixelShader;
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(ColorProperty);
        }
    }
}
