Shader "ts/dynamic/Dynamic"
{
    Properties
    {
        _MainTex ("Texture", 2D) = "white" {}
        _Color ("Tint", Color) = (1,1,1,1)
        _Grey ("Grey", Range(0, 1)) = 0
        _Brightness ("Brightness", Range(-1, 1)) = 0
        _Contrast ("Contrast", Range(1, 10)) = 1
        _SrcBlend ("Src Blend", Float) = 5
        _DstBlend ("Dst Blend", Float) = 10
    }
    SubShader
    {
        Tags { "Queue"="Transparent" "RenderType"="Transparent" "IgnoreProjector"="True" }
        Cull Off
        Lighting Off
        ZWrite Off
        Blend [_SrcBlend] [_DstBlend]

        Pass
        {
            CGPROGRAM
            #pragma vertex vert
            #pragma fragment frag
            #pragma multi_compile __ GREY
            #pragma multi_compile __ MASK
            #pragma multi_compile __ ONLY_DYNAMIC_VERTEX
            #include "UnityCG.cginc"

            sampler2D _MainTex;
            fixed4 _Color;
            float _Grey;
            float _Brightness;
            float _Contrast;

            struct appdata
            {
                float4 vertex : POSITION;
                float2 uv : TEXCOORD0;
                fixed4 color : COLOR;
            };

            struct v2f
            {
                float4 pos : SV_POSITION;
                float2 uv : TEXCOORD0;
                fixed4 color : COLOR;
            };

            v2f vert (appdata v)
            {
                v2f o;
                o.pos = UnityObjectToClipPos(v.vertex);
                o.uv = v.uv;
            #ifdef ONLY_DYNAMIC_VERTEX
                o.color = _Color;
            #else
                o.color = v.color;
            #endif
                return o;
            }

            fixed4 frag (v2f i) : SV_Target
            {
                fixed4 c = tex2D(_MainTex, i.uv) * i.color;
            #ifdef GREY
                c.rgb = lerp(c.rgb, dot(c.rgb, fixed3(0.299, 0.587, 0.114)), _Grey);
            #endif
                c.rgb += _Brightness;
                c.rgb = (c.rgb - 0.5) * _Contrast + 0.5;
            #ifdef MASK
                clip(c.a - 0.001);
            #endif
                return c;
            }
            ENDCG
        }
    }
}
